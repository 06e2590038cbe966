/*
 * Keeps the snow emitter 10 units above the point the player would reach in about one second at
 * current velocity.
 */
using UnityEngine;

public class SnowParticles : MonoBehaviour
{
    Rigidbody playerBody;

	void Start ()
    {
        playerBody = GameObject.Find("Player").GetComponent<Rigidbody>();
	}
	
	void Update ()
    {
        transform.position = PlayerController.t.position + playerBody.velocity + Vector3.up * 10;
	} 

    void OnDrawGizmosSelected()
    {
        // playerBody is assigned only in Start, so the sphere is drawn only while playing.
        if (Application.isPlaying)
            Gizmos.DrawSphere(PlayerController.t.position + playerBody.velocity, 0.5f);
    }
}
