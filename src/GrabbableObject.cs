/*
 * An object the player drags. While isGrabed, FixedUpdate pulls the Rigidbody toward the player.
 * It lets go through PlayerController.GrabObject(null) when the object falls too far behind or
 * gets near snapTarget. LateUpdate then places two of the player's hand transforms on this
 * object's first two children. Collisions play a hit sound that is louder for harder impacts.
 */
using UnityEngine;

public class GrabbableObject : MonoBehaviour
{
    [HideInInspector]
    public bool isGrabed;
    private Rigidbody body;
    public AudioClip hitSound;
    public Transform snapTarget; // 吸附目标

    void Start()
    {
        body = GetComponent<Rigidbody>();
        isGrabed = false;
    }

    void FixedUpdate()
    {
        // 玩家移动被推着的木头
        if (isGrabed)
        {
            // 玩家与物体距离的平方
            float sqrDistToPlayer = Vector3.SqrMagnitude(PlayerController.t.position - body.position);
            // 拉力强度
            float grabStrength = 5 + Vector3.Angle(body.velocity, PlayerController.t.position - body.position) * 0.4f;

            // 需要追的时候追
            if (sqrDistToPlayer > 5 && sqrDistToPlayer < 100)
            {
                // The force applies only for squared distances between 5 and 100, which is about
                // 2.2 to 10 units, so an object close to the player isn't pulled into it.
                body.AddForce((PlayerController.t.position - body.position) * grabStrength, ForceMode.Acceleration);
            }

            // 两个目标相距过远，松手
            if (sqrDistToPlayer > 30)
            {
                // Past a squared distance of 30, about 5.5 units, the grab is released, so a pull
                // beyond that happens only on the step that lets go.
                PlayerController.instance.GrabObject(null);
            }
            
            // 吸附触发
            if (snapTarget != null && Vector3.SqrMagnitude(snapTarget.position - body.position) < 3)
            {
                // The grab is released first, then the object takes the target's pose and both
                // velocities are zeroed so it rests exactly in place.
                PlayerController.instance.GrabObject(null);
                body.position = snapTarget.position;
                body.rotation = snapTarget.rotation;
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }
    }

    void LateUpdate()
    {
        if (isGrabed)
        {
            // Setting these in LateUpdate puts hand transforms 3 and 4, under the player's first
            // child, on the object's handles for the frame.
            PlayerController.t.GetChild(0).GetChild(3).SetPositionAndRotation(transform.GetChild(0).position, transform.GetChild(0).rotation);
            PlayerController.t.GetChild(0).GetChild(4).SetPositionAndRotation(transform.GetChild(1).position, transform.GetChild(1).rotation);
        }
    }
    
    void OnCollisionEnter(Collision coll)
    {
        // 碰撞发出撞击声
        if (hitSound == null)
        {
            return;
        }

        // A relative speed of 10 or more gives full strength 1; a speed of 5 gives 0.25.
        float strength = Mathf.Clamp01(coll.relativeVelocity.sqrMagnitude * 0.01f);
        GameManager.instance.CreateSound(hitSound, transform.position, 60 - strength*20, 70 - strength*0, strength, 20);
    }
}
