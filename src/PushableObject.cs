/*
 * A rigidbody prop that the player pushes by touching it or knocks away with attacks. It snaps
 * onto snapTarget when it comes close enough, and every collision plays an impact sound.
 */
using UnityEngine;

public class PushableObject : MonoBehaviour
{
	private Rigidbody body;

	public int pushForce = 100;
	public int hitForce = 500;
	
	public Transform snapTarget;
	/// <summary>
	/// Acts as hysteresis: cleared after a snap and re-armed only beyond about 1.73 units, so a
	/// resting object is not re-snapped every frame.
	/// </summary>
	private bool canSnap = true;

	public AudioClip hitSound;

	private void Start()
	{
		body = GetComponent<Rigidbody>();
	}
	
	private void Update()
	{
		if (canSnap && snapTarget != null)
		{
			// A squared distance below 2 means closer than about 1.41 units.
			if ((snapTarget.position - transform.position).sqrMagnitude < 2)
			{
				body.position = snapTarget.position;
				body.rotation = snapTarget.rotation;
				body.velocity = Vector3.zero;
				body.angularVelocity = Vector3.zero;
				
				canSnap = false;
			}
		}
		if (!canSnap)
		{
			// canSnap is only cleared inside the snap branch, so snapTarget was set when this
			// runs.
			if ((snapTarget.position - transform.position).sqrMagnitude > 3)
			{
				canSnap = true;
			}
		}
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("PlayerAttack"))
        {
            // The impulse points away from the attacker's root and grows with distance: a hit from
            // 2 units off pushes twice as hard as one from 1 unit.
            body.AddForce((transform.position - other.transform.root.position) * hitForce, ForceMode.Impulse);
        }
    }
    private void OnCollisionStay(Collision coll)
	{
		if (coll.collider.CompareTag("Player"))
		{
			// Applied on every physics step of contact, so pushing continues while the player
			// keeps touching it.
			body.AddForce((transform.position - coll.collider.transform.root.position) * pushForce, ForceMode.Impulse);
		}
    }
    private void OnCollisionEnter(Collision coll) {
        // The volume argument is squared relative speed times 0.01, clamped to 0..1: a 5 m/s
        // impact gives 0.25, and 10 m/s or more gives 1.
        GameManager.instance.CreateSound(hitSound, transform.position, 50, 60, Mathf.Clamp01(coll.relativeVelocity.sqrMagnitude * 0.01f), 20);
    }
}
