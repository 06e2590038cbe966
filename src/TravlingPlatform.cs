/*
 * Plays the platform's travel animation when the player enters while the platform is at its start,
 * and can return it to the start of the clip.
 */
using UnityEngine;
using System.Collections;

public class TravlingPlatform : MonoBehaviour
{
    Vector3 startPos;

    void Start()
    {
        startPos = transform.position;
    }

    void OnTriggerEnter(Collider other)
    {
        // A squared distance under 0.1 (about 0.32 units) counts as the start position, so a
        // platform partway through its journey is not restarted.
        if (other.CompareTag("Player") && Vector3.SqrMagnitude(startPos - transform.position) < 0.1f)
        {
            GetComponent<Animation>().Play();
        }
    }

    public void ResetTravling()
    {
        StartCoroutine(RestartAnim());
    }

    IEnumerator RestartAnim()
    {
        // Stop rewinds the clip, one played frame applies its opening pose, and the last Stop
        // holds it there, which puts the platform back near startPos.
        GetComponent<Animation>().Stop();
        yield return new WaitForEndOfFrame();
        GetComponent<Animation>().Play();
        yield return new WaitForEndOfFrame();
        GetComponent<Animation>().Stop();
    }
}
