/*
 * At start, gives each direct child that has a Rigidbody a random force whose components each lie
 * between -force and force, scattering the children.
 */
using UnityEngine;

public class RandomForce : MonoBehaviour
{
	public float force = 100;
	
	private void Start()
	{
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild(i).GetComponent<Rigidbody>() != null) {
				transform.GetChild(i).GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-force, force), Random.Range(-force, force), Random.Range(-force, force)));
			}
		}
	}
}
