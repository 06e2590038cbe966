/*
 * Each physics step, stores how far the platform moved since the previous step in relativePosition
 * so other scripts can read that displacement.
 */
using UnityEngine;

public class MovingPlateform : MonoBehaviour
{
    [HideInInspector]
    public Vector3 relativePosition;
    /// <summary>
    /// Starts at zero, so the first step reports the platform's full world position as its
    /// movement.
    /// </summary>
    private Vector3 lastPosition;

    private void FixedUpdate()
    {
        relativePosition = transform.position - lastPosition;
        lastPosition = transform.position;
    }
}
