/*
 * Exposes this object's world position to other code through GetPos.
 */
using UnityEngine;

public class PlayerLookPoint : MonoBehaviour
{
    public Vector3 GetPos() {
        return transform.position;
    }
}
