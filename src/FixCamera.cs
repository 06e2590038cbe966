/*
 * While the player is inside the trigger, puts the main camera in Fixed mode and eases it toward
 * pos each frame; leaving returns it to Free mode.
 */
using UnityEngine;

// 固定摄像机
public class FixCamera : MonoBehaviour
{
    public Vector3 pos; // 位置
    private bool playerIn;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Fixed;
            playerIn = true;
        }
    }

    void Update()
    {
        if (playerIn)
        {
            // A Lerp by deltaTime covers only part of the remaining distance each frame, so the
            // camera slows as it nears pos.
            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, pos, Time.deltaTime);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerIn = false;
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Free;
        }
    }
}
