/*
 * Inside this trigger zone the camera switches to Fixed mode and looks down from above the player,
 * while a flickering torch follows them; leaving restores Free mode.
 */
using UnityEngine;

public class LabyrinthCamera : MonoBehaviour
{
    public Light torch;
    public Gradient torchColor;

    private float gradientTarget = 0.5f;
    private bool playerIn = false;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Debug.Log("组件LabyrinthCamera-------OnTriggerEnter()");
            playerIn = true;
            torch.gameObject.SetActive(true);
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Fixed;
        }
    }

    private void Update()
    {
        if (playerIn && !CinematicManager.instance.isRunning)
        {
            Camera.main.transform.position = PlayerController.t.position + new Vector3(0, 15f, 3);
            torch.transform.position = PlayerController.t.position + new Vector3(0, 2.5f, 0);
            // Each frame the value eases toward a fresh random 0 to 0.99, so the torch colour
            // flickers across the gradient.
            gradientTarget = Mathf.Lerp(gradientTarget, UnityEngine.Random.Range(0, 100) / 100f, Time.deltaTime * 6);
            torch.color = torchColor.Evaluate(gradientTarget);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Exits during a cinematic are ignored, so the zone stays active until a later exit.
        if (other.CompareTag("Player") && !CinematicManager.instance.isRunning)
        {
            playerIn = false;
            torch.gameObject.SetActive(false);
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Free;
        }
    }
}
