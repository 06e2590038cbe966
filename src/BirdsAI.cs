/*
 * Animates a flock whose children are birds. Start gives each bird a random facing, colors taken
 * in turn from colors starting at a random index, and a first hop time 1.0 to 4.9 seconds ahead.
 * While the flock is grounded, Update makes any bird whose time has passed hop and face a new way.
 * When the Player enters, every bird tilts to a random heading, plays its fly clip and moves along
 * its local x until the flock is destroyed three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdsAI : MonoBehaviour
{
	/// <summary>
	/// Holds each bird's next hop time while grounded, and each bird's flight speed once flying.
	/// </summary>
	float[] nextJumps;
	bool flying;

	public Color[] colors;

	// Use this for initialization
	void Start ()
	{
		nextJumps = new float[transform.childCount];
		int colorOffset = Random.Range(0, colors.Length);
		for (int i = 0; i < nextJumps.Length; i++)
		{
			nextJumps[i] = Time.time + Random.Range(10, 50) * .1f;
			transform.GetChild(i).rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
			// Each bird needs MeshRenderers on children 0 to 2, and all three get the same color.
			transform.GetChild(i).GetChild(0).GetComponent<MeshRenderer>().material.color = colors[colorOffset];
			transform.GetChild(i).GetChild(1).GetComponent<MeshRenderer>().material.color = colors[colorOffset];
			transform.GetChild(i).GetChild(2).GetComponent<MeshRenderer>().material.color = colors[colorOffset];
			colorOffset++;
			if (colorOffset >= colors.Length)
				colorOffset = 0;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (!flying)
		{
			for (int i = 0; i < nextJumps.Length; i++)
			{
				if (nextJumps[i] < Time.time)
				{
					nextJumps[i] = Time.time + Random.Range(10, 50) * .1f;
					transform.GetChild(i).rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
					StartCoroutine(JumpAnim(i));
				}
			}
		}
		else
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				// Each bird moves at 7.0 to 8.9 units per second along its tilted local x axis.
				transform.GetChild(i).Translate(nextJumps[i] * Time.deltaTime, 0, 0);
			}
		}
	}

	IEnumerator JumpAnim(int id)
	{
		transform.GetChild(id).GetComponent<Animation>().clip = transform.GetChild(id).GetComponent<Animation>().GetClip("bird_jump");
		transform.GetChild(id).GetComponent<Animation>().Play();
		yield return new WaitForSeconds(.5f);
		transform.GetChild(id).GetComponent<Animation>().clip = transform.GetChild(id).GetComponent<Animation>().GetClip("bird_idle");
		transform.GetChild(id).GetComponent<Animation>().Play();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			// Stops pending hop coroutines so they cannot switch a flying bird back to its idle
			// clip.
			StopAllCoroutines();
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).rotation = Quaternion.Euler(0, Random.Range(0, 360), Random.Range(50, 85));
				transform.GetChild(i).GetComponent<Animation>().clip = transform.GetChild(i).GetComponent<Animation>().GetClip("bird_fly");
				transform.GetChild(i).GetComponent<Animation>().Play();
				nextJumps[i] = Random.Range(70, 90) * .1f;
			}
			flying = true;
			Destroy(gameObject, 3);
		}
	}
}
