/*
 * Animation-event handlers for footsteps and swimming. PlayFootstep finds ground under a point
 * shifted sideways by xOffset. Unless that ground is tagged Ice, it plays a step sound and leaves
 * a footprint.
 */
using UnityEngine;

public class BearAnimationEvents : MonoBehaviour
{
	public AudioClip footstepSound;
	public AudioClip swimSound;

	public GameObject footstepPrefab;

	public LayerMask groundLayers;

	Vector3 lastFootstepPos;

	public void PlayFootstep(float xOffset)
	{
		RaycastHit hitResult;
		// The ray starts 0.1 above the bear and runs 0.2, so only ground within 0.1 below counts.
		Vector3 start = transform.position + transform.rotation * new Vector3(xOffset, .1f, 0);
		if (Physics.Raycast(start, Vector3.down, out hitResult, .2f, groundLayers, QueryTriggerInteraction.Ignore))
		{
			// A squared distance under 0.1 (about 0.32 units) from the last print skips a
			// duplicate step.
			if ((lastFootstepPos - hitResult.point).sqrMagnitude < .1f || hitResult.collider.CompareTag("Ice"))
				return;

			lastFootstepPos = hitResult.point;

			GameManager.instance.CreateSound(footstepSound, transform.position, 90, 250, .35f, 20);

			GameObject newFootstep = Instantiate(footstepPrefab,
				hitResult.point + transform.rotation * new Vector3(0, .03f, .12f),
				Quaternion.LookRotation(hitResult.normal, transform.forward));

			// Footprints are parented to hit meshes that are not static-batched, so they follow
			// those meshes.
			if (hitResult.transform.GetComponent<MeshRenderer>() != null
				&& !hitResult.transform.GetComponent<MeshRenderer>().isPartOfStaticBatch)
			{
				newFootstep.transform.SetParent(hitResult.transform);
			}
		}
	}

	public void PlaySwimSound()
	{
		// The sound plays only when the joystick magnitude is above about 0.32.
		if (Joystick.input.sqrMagnitude > .1f)
			GameManager.instance.CreateSound(swimSound, transform.position, 90, 120, .2f, 20);
	}
}
