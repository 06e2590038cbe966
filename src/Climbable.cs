/*
 * Starts the player climbing when the player stays in the trigger while not knocked and rising
 * slower than 1. It ends the climb when the player leaves. ExitClimb turns the collider off for
 * half a second so the player is not grabbed again at once.
 */
using UnityEngine;

public class Climbable : MonoBehaviour
{
	bool playerIn;

	private void OnTriggerStay(Collider other)
	{
		// playerIn makes EnterClimb fire once per stay instead of every physics step.
		if (!playerIn && other.CompareTag("Player") && other.GetComponent<Rigidbody>().velocity.y < 1 && !PlayerController.instance.IsKnocked())
		{
			playerIn = true;
			other.GetComponent<PlayerController>().EnterClimb(this);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			playerIn = false;
			other.GetComponent<PlayerController>().ExitClimb();
		}
	}

	public void ExitClimb()
	{
		Debug.Log("组件Climbable--------ExitClimb()");
		playerIn = false;
		GetComponent<Collider>().enabled = false;
		Invoke("EnableCollider", .5f);
	}
	void EnableCollider() { GetComponent<Collider>().enabled = true; }
}
