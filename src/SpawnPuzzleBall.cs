/*
 * Spawns a ball when the player enters the trigger, keeps only the newest one, adds a downward
 * force to it and removes it below y 0. Once the ball comes within about 1.41 units of the key
 * (squared distance under 2), a coroutine pulls the key toward the player every frame until the
 * key object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class SpawnPuzzleBall : MonoBehaviour
{
    public GameObject ball;
    GameObject lastBall;
    public Transform key;
    bool keyCollected;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Only one ball exists at a time; entering again replaces it.
            if (lastBall != null)
                Destroy(lastBall);
            lastBall = Instantiate(ball);
        }
    }

    void FixedUpdate()
    {
        if (lastBall != null)
        {
            lastBall.GetComponent<Rigidbody>().AddForce(Vector3.down * 100);
            if (lastBall.transform.position.y < 0) Destroy(lastBall);
            if (!keyCollected)
            {
                if ((lastBall.transform.position - key.position).sqrMagnitude < 2f)
                {
                    // StartCoroutine runs MoveKey up to its first yield at once, so keyCollected
                    // is already true and later physics steps do not start a second coroutine.
                    StartCoroutine(MoveKey());
                }
            }
        }
    }

    IEnumerator MoveKey()
    {
        keyCollected = true;
        Transform target = PlayerController.t;
        // Unity's null check ends the loop once the key object is destroyed.
        while (key != null)
        {
            key.position = Vector3.Lerp(key.position, target.position, Time.deltaTime * 4f);
            yield return new WaitForEndOfFrame();
        }
    }
}
