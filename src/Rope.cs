/*
 * Draws a rope with a LineRenderer from the object to an anchor at jointPos relative to its
 * starting position. The SpringJoint it hangs from is anchored at the same point.
 */
using UnityEngine;

public class Rope : MonoBehaviour
{
	private LineRenderer lr;
	public Vector3 jointPos;

	private void Start()
	{
		lr = GetComponent<LineRenderer>();
		// The anchor end is set once, so it stays at the starting offset while end 0 follows the
		// object at every render.
		lr.SetPosition(1, jointPos + transform.position);

		GetComponent<SpringJoint>().connectedAnchor = transform.position + jointPos;
	}

	private void OnWillRenderObject()
	{
		lr.SetPosition(0, transform.position);
	}

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("PlayerAttack")) {
            // An attack pushes it away from the attacker's root, harder the farther away the
            // attacker is.
            GetComponent<Rigidbody>().AddForce((transform.position - other.transform.root.position) * 200);
        }
    }
}
