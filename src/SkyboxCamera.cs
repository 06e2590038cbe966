/*
 * Moves a skybox camera to its start point plus one hundredth of the main camera's position and
 * copies the main camera's rotation, so distant scenery shifts only slightly.
 */
using UnityEngine;

public class SkyboxCamera : MonoBehaviour
{
	private Vector3 startPos;

	private void Start()
	{
		startPos = transform.position;
	}

	private void LateUpdate()
	{
		Vector3 pos = Camera.main.transform.position;
		// For example, a main camera at (500, 20, -300) puts this camera at startPos + (5, 0.2,
		// -3).
		pos.x = pos.x / 100;
		pos.y = pos.y / 100;
		pos.z = pos.z / 100;
		transform.position = pos + startPos;

		transform.rotation = Camera.main.transform.rotation;
	}
}
