/*
 * Turns an NPC's head toward the player when the player is within 5 units and inside a 70 degree
 * cone of the body's facing, blending more strongly the closer the player is to straight ahead.
 */
using UnityEngine;

public class NPCLook : MonoBehaviour
{
    public Transform head;

    private void LateUpdate()
    {
        Vector3 v = PlayerController.t.position - head.position;

        // 25 is 5 squared, so this is a 5-unit range test without a square root.
        if (v.sqrMagnitude < 25)
        {
            float angle = Quaternion.Angle(transform.rotation, Quaternion.LookRotation(v));

            if (angle < 70)
            {
                Quaternion targetAngle = Quaternion.LookRotation(PlayerController.t.position + new Vector3(0, 0.7F, 0) - head.position);
                // The weight falls linearly with the angle: 0 degrees gives the full target
                // rotation, 35 gives half, and near 70 almost the body's own rotation.
                head.rotation = Quaternion.Lerp(transform.rotation, targetAngle, (70 - angle) / 70);
            }
        }
    }
}
