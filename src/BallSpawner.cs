/*
 * Each time the Player enters the trigger, spawns a ball at child 1 and throws it with a random
 * sideways push.
 */
using UnityEngine;

public class BallSpawner : MonoBehaviour
{
	public GameObject ballPrefab;
	private int ballCount;

	private void OnTriggerEnter(Collider other)
	{
		// The count never goes down, so at most 31 balls ever spawn from this spawner.
		if (other.CompareTag("Player") && ballCount <= 30)
		{
			GameObject newBall = Instantiate(ballPrefab, transform.GetChild(1).position, Quaternion.identity);
			newBall.GetComponent<Rigidbody>().AddForce(-10, 30, Random.Range(-10, 10));
			ballCount++;
		}
	}
}
