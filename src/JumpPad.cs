/*
 * Launches whatever enters this trigger along the pad's up axis, with a one-second cooldown after
 * a player or vehicle launch.
 */
using UnityEngine;

public class JumpPad : MonoBehaviour {
    public byte jumpForce = 15;
    public AudioClip sound;
    private float nextJump;

    private void OnTriggerEnter(Collider other)
    {
        // The cooldown blocks every collider, but only the player and vehicle branches set it, so
        // ball launches don't start one.
        if (nextJump > Time.time)
        {
            return;
        }
        if (other.CompareTag("Player"))
        {
            Debug.Log("组件JumpPad--------OnTriggerEnter()");
            other.GetComponent<PlayerController>().JumpPad(transform.up * jumpForce);
            GameManager.instance.CreateSound(sound, transform.position, 90f, 110f, 1f, 40f);
            nextJump = Time.time + 1;
        }
        else if (other.CompareTag("Vehicle"))
        {
            // Vehicles get an instant velocity change on their root body plus a -5 pitch spin
            // about their local x axis.
            other.transform.root.GetComponent<Rigidbody>().AddForce(transform.up * jumpForce, ForceMode.VelocityChange);
            other.transform.root.GetComponent<Rigidbody>().AddRelativeTorque(-5, 0, 0, ForceMode.VelocityChange);
            GameManager.instance.CreateSound(sound, transform.position, 90f, 110f, 1f, 40f);
            nextJump = Time.time + 1;
        }
        else if (other.GetComponent<BallPhysics>() != null)
        {
            other.transform.root.GetComponent<Rigidbody>().AddForce(0, jumpForce, 0, ForceMode.VelocityChange);
        }
    }
}
