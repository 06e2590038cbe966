/*
 * While the player, or a vehicle with a child named Player, is inside the trigger, keeps the main
 * camera in Focus mode on a target and raises that target to the player's height every frame. In
 * tower mode the target keeps its x. Otherwise it also follows the player's x, and the focus
 * multiplier stays doubled until exit.
 */
using UnityEngine;

public class TowerCamera : MonoBehaviour
{
    public Transform target;
    bool playerIn;
    public bool towerMode = true;

    void OnTriggerEnter(Collider other)
    {
        // && binds tighter than ||, so this matches a Player tag, or a Vehicle tag with a child
        // named Player.
        if (other.CompareTag("Player") || other.CompareTag("Vehicle") && other.transform.Find("Player") != null)
        {
            Camera.main.GetComponent<CameraController>().focusTarget = target;
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Focus;
            playerIn = true;
            if (!towerMode)
            {
                Camera.main.GetComponent<CameraController>().focusMultiplier = 2f;
            }
        }
    }

    void Update()
    {
        if (playerIn)
        {
            // z is always kept, so the focus point moves only within the target's fixed depth.
            target.position = new Vector3(towerMode ? target.position.x : PlayerController.t.position.x, PlayerController.t.position.y, target.position.z);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player") || other.CompareTag("Vehicle") && other.transform.Find("Player") != null)
        {
            // focusTarget is left unchanged; switching to Free mode alone releases the camera.
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Free;
            playerIn = false;
            if (!towerMode)
            {
                Camera.main.GetComponent<CameraController>().focusMultiplier = 1f;
            }
        }
    }
}
