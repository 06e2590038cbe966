/*
 * Drives a physics ball. Player attacks push it away from the attacker's root, and water damps its
 * vertical speed on entry and lifts it while it is below the surface. Collisions play a hit sound.
 */
using UnityEngine;

public class BallPhysics : MonoBehaviour
{
	private Rigidbody body;
	public AudioClip hitSound;

	public int force = 100;

	// Use this for initialization
	void Start ()
	{
		body = GetComponent<Rigidbody>();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("PlayerAttack"))
		{
			// The offset is not normalized, so the push grows with the distance from the
			// attacker's root.
			body.AddForce((transform.position - other.transform.root.position) * force, ForceMode.Acceleration);
		}
		else if (other.CompareTag("Swim"))
		{
			body.velocity = new Vector3(body.velocity.x, body.velocity.y * .4f, body.velocity.z);
		}
	}

	private void OnTriggerStay(Collider other)
	{
		if (other.CompareTag("Swim") && transform.position.y < other.bounds.max.y)
		{
			Vector3 movement = new Vector3(other.GetComponent<WaterController>().swimMovement.x, 0, other.GetComponent<WaterController>().swimMovement.y);
			body.AddForce(Vector3.up * 1.5f + movement * .1f);
		}
	}

	private void OnCollisionEnter(Collision coll)
	{
		// The fifth argument is squared relative speed times 0.01, clamped to 0..1: 5 m/s gives
		// 0.25, and 10 m/s or more gives 1.
		GameManager.instance.CreateSound(hitSound, transform.position, 80, 100, Mathf.Clamp01(coll.relativeVelocity.sqrMagnitude * .01f), 20);
	}
}
