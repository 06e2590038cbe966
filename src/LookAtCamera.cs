/*
 * Turns the object to face the main camera each time it is about to be rendered, billboard-style.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    private void OnWillRenderObject()
    {
        transform.LookAt(Camera.main.transform.position);
    }
}
