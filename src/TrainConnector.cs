/*
 * Turns the connector to face its target in OnWillRenderObject, which Unity calls only while a
 * camera is rendering the object.
 */
using UnityEngine;

public class TrainConnector : MonoBehaviour
{
    public Transform target;

    void OnWillRenderObject()
    {
        transform.rotation = Quaternion.LookRotation(target.position - transform.position);
    }
}
