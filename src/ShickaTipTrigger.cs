/*
 * Shows its tip text once when the player enters the trigger and then destroys itself, unless the
 * static activated flag set from the options menu is off. Editor gizmos draw its volume.
 */
using UnityEngine;

public class ShickaTipTrigger : MonoBehaviour
{
    public static bool activated = true;

    public string text;

    void OnTriggerEnter(Collider other)
    {
        if (activated && other.CompareTag("Player"))
        {
            CinematicManager.instance.ShowShickaTip(text);
            Destroy(gameObject);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.2f, 1, 0.8f, 0.2f);
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
    }
}
