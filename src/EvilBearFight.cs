/*
 * Boss that does nothing until Activate is called, then drives its Rigidbody each physics step
 * toward the target, or away from it when the target is more than 6 units higher. A knockback set
 * through KnockBack replaces the chase until it decays. Contact with the target deals two Damage
 * calls plus a push, at most once per second. Falling below y -30 ends the battle through
 * HiveBossCinematic and the speedrun timer, then destroys the boss.
 */
using UnityEngine;

// 第二关 - blue bear
public class EvilBearFight : MonoBehaviour
{
    private Rigidbody body;
    private Animator anim;
    private Vector3 knockbackDir;
    private float nextAttack;
    private bool activated;
    private float speed = 8;
    public Transform target; // 目标

    void Start()
    {
        body = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();
    }

    void FixedUpdate()
    {
        if (activated)
        {
            bool up = target.position.y > transform.position.y + 6; // 是否在上方？
            Vector3 dir = (target.position - transform.position) * (up ? -1 : 1); // 反向
            // Atan2(x, z) gives the yaw in degrees, with 0 facing +z.
            Quaternion rot = Quaternion.Euler(0, Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, 0); // 角度

            // Turning is capped at 5 degrees per FixedUpdate, so a 180-degree reversal takes 36
            // steps.
            rot = Quaternion.RotateTowards(transform.rotation, rot, 5);
            
            Vector3 move;
            
            // Knockback wins while its squared length exceeds 20; with a 5% decay each step, a
            // horizontal push of length 20 drops below that after about 30 steps.
            if (knockbackDir.sqrMagnitude > 20)
            {
                move = knockbackDir;
                knockbackDir *= 0.95f;
            }
            else
            {
                // A constant -15 on y keeps the body pressed downward while it moves forward at
                // speed along its facing.
                move = rot * new Vector3(0, -15, speed);
            }

            body.velocity = move;
            transform.rotation = rot;

            if (transform.position.y < -30)
            {
                EndBattle();
            }
        }
    }

    public void Activate()
    {
        activated = true;
    }

    void EndBattle()
    {
        FindObjectOfType<HiveBossCinematic>().Phase2End();
        GameManager.instance.EndSpeedrunTimer();
        Destroy(gameObject);
    }

    void OnTriggerStay(Collider other)
    {
        if (other.transform == target && nextAttack < Time.time)
        {
            // The one-second cooldown starts before the hits, so a target that stays in the
            // trigger is hit again only once per second.
            nextAttack = Time.time + 1;
            other.GetComponent<PlayableShicka>().KnockBack((other.transform.position - transform.position).normalized * 20);
            other.GetComponent<PlayableShicka>().Damage();
            other.GetComponent<PlayableShicka>().Damage();
            anim.SetTrigger("attack");
        }
    }

    public void KnockBack(Vector3 dir)
    {
        knockbackDir = new Vector3(dir.x, 0, dir.z);
    }

}
