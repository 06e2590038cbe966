/*
 * Each physics step, lets the player bounce off this object only while falling faster than 8 units
 * per second, and switches the object between layers 8 and 13 to match.
 */
using UnityEngine;

public class Bouncy : MonoBehaviour
{
	bool bounce;

	private void FixedUpdate()
	{
		bounce = PlayerController.t.GetComponent<Rigidbody>().velocity.y < -8;
		gameObject.layer = bounce ? 8 : 13;
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (bounce && collision.collider.CompareTag("Player"))
		{
			PlayerController.instance.Bounce();
		}
	}
}
