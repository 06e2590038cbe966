/*
 * Spins every child coin about y, each from its own random start angle stored as one byte per
 * child.
 */
using UnityEngine;

public class CoinsAnimation : MonoBehaviour
{
	byte[] angles;

	void Start()
	{
		UpdateCoins();
	}

	/// <summary>
	/// Call again after coins are added or removed so the array length matches childCount.
	/// </summary>
	public void UpdateCoins()
	{
		angles = new byte[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			angles[i] = (byte)Random.Range(0, 180);
		}
	}

	void Update()
	{
		// At 60 fps this is round(2.67) = 3 degrees a frame. Angles past 180 wrap to 0, so each
		// coin sweeps 0 to 180 and then jumps back.
		byte rotationStep = (byte)Mathf.RoundToInt(160 * Time.deltaTime);
		for (int i = 0; i < transform.childCount; i++)
		{
			angles[i] += rotationStep;
			if (angles[i] > 180)
			{
				angles[i] = 0;
			}
			transform.GetChild(i).eulerAngles = new Vector3(0, angles[i], 0);
		}
	}
}
