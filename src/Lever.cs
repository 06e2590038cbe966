/*
 * Flips a lever's on state, animates it, then runs the method named by action. Each action reads
 * the new state to open, move or start scene objects found by name. Some actions also start a
 * camera cinematic and a screen shake, while the puzzle actions slide pieces of Puzzle Plane up or
 * down over half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lever : MonoBehaviour {
	Animator anim;
	bool isActive;
    public string action;

	void Start () {
		anim = GetComponent<Animator> ();
	}
	
	public void Trigger()
	{
        Debug.Log("组件Lever-------Trigger()");
        // The state is flipped before the action runs, so every action below sees the new value.
        isActive = !isActive;
        anim.SetBool("enabled", isActive);
        // Invoke looks the method up by name on this component, so action must exactly match one
        // of the private methods below.
        Invoke(action, 0);
    }

    private void ToogleStairsCinematic()
    {
        CinematicManager.instance.StartCinematic(new Cinematic("", new Vector3(-11, 16, 18), new Vector3(43, 48, 2), CameraController.CameraMode.Wait, 2, "", 100));
        GameObject.Find("Stone Blocks").GetComponent<Animator>().SetBool("enabled", isActive);
    }

    private void PuzzleLever1()
    {
        TooglePuzzlePiece(1, false);
        TooglePuzzlePiece(4, true);
    }
    private void PuzzleLever2()
    {
        TooglePuzzlePiece(0, false);
        TooglePuzzlePiece(3, true);
    }
    private void PuzzleLever3()
    {
        TooglePuzzlePiece(2, false);
        TooglePuzzlePiece(5, false);
    }
    /// <summary>
    /// Without inverse, a piece goes to 0.50 when the lever is on and -0.48 when off; inverse swaps
    /// the two.
    /// </summary>
    private void TooglePuzzlePiece(byte childIndex, bool inverse)
    {
        if (inverse)
        {
            StartCoroutine(MovePiece(childIndex, !isActive ? 0.50f : -0.48f));
        }
        else
        {
            StartCoroutine(MovePiece(childIndex, !isActive ? -0.48f : 0.50f));
        }
    }
    private IEnumerator MovePiece(byte childIndex, float target)
    {
        float endTime = Time.time + 0.5f;
        Transform piece = GameObject.Find("Puzzle Plane").transform.GetChild(childIndex);
        Vector3 localPos = piece.localPosition;
        while (endTime > Time.time)
        {
            // Eases y toward the target by deltaTime*8 each frame while keeping the starting x and
            // z; after 0.5 seconds the final line snaps y to the exact target.
            piece.localPosition = new Vector3(localPos.x, Mathf.Lerp(piece.localPosition.y, target, Time.deltaTime * 8), localPos.z);
            yield return new WaitForEndOfFrame();
        }
        piece.localPosition = new Vector3(localPos.x, target, localPos.z);
    }

    private void ToogleSnowLift()
    {
        GameObject.Find("level_2_lift").GetComponent<Animator>().SetFloat("speed", (isActive ? 1 : 0));
    }

    private void ToggleRuinsCircle()
    {
        CinematicManager.instance.StartCinematic(new Cinematic("", new Vector3(-145, 28, -30), new Vector3(38, -139, 8), CameraController.CameraMode.Wait, 3, "", 100));
        GameObject.Find("Ruins Circle").GetComponent<Animator>().SetBool("enabled", isActive);
        Camera.main.GetComponent<CameraController>().ShakeScreen(1, 3);
    }
    private void ToggleRuinsStairs()
    {
        CinematicManager.instance.StartCinematic(new Cinematic("", new Vector3(130, 35, 16), new Vector3(28, 46, 8), CameraController.CameraMode.Wait, 2, "", 100));
        GameObject.Find("Big Stairs").GetComponent<Animator>().SetBool("enabled", isActive);
        Camera.main.GetComponent<CameraController>().ShakeScreen(1,2);
    }
    private void ToggleFridgeDoor()
    {
        GameObject.Find("Fridge").GetComponent<Animator>().SetBool("enabled", isActive);
    }
    private void ToggleRotating()
    {
        if (isActive)
        {
            GameObject.Find("Rotating Cube").GetComponent<Animation>().Play();
        }
        else
        {
            GameObject.Find("Rotating Cube").GetComponent<Animation>().Stop();
        }
    }
}
