/*
 * When the player enters, asks the InfiniteParkour on the object named Parkour for the next
 * section, then destroys itself so each trigger fires only once.
 */
using UnityEngine;

public class ParkourTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
        {
            GameObject.Find("Parkour").GetComponent<InfiniteParkour>().GenerateNextPart();
            Destroy(gameObject);
        }
	}
}
