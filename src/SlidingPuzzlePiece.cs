/*
 * Moves one puzzle tile: any collider entering its trigger asks the parent SlidingPuzzle to move
 * it, and SetPos slides it to a grid cell.
 */
using UnityEngine;
using System.Collections;

public class SlidingPuzzlePiece : MonoBehaviour
{
    void OnTriggerEnter()
    {
        transform.parent.GetComponent<SlidingPuzzle>().MovePiece(transform.GetSiblingIndex());
    }

    public void SetPos(int x, int y)
    {
        // Stopping first means a new target replaces a slide in progress, so two coroutines never
        // move the same tile.
        StopAllCoroutines();
        StartCoroutine(TranslateTo(x, y));
    }

    IEnumerator TranslateTo(int x, int y)
    {
        // The collider stays off during the slide, so the tile cannot trigger another move
        // partway; it comes back on only when the slide ends.
        GetComponent<BoxCollider>().enabled = false;
        bool posReached = false;
        Vector3 targetPos = new Vector3((3 - x * 3), 0, (-3 + y * 3));
        while (!posReached)
        {
            // Each frame covers about 8 * deltaTime of the remaining distance. The loop ends
            // within 0.02 on x and z without snapping exactly, and the rounding in MovePiece
            // tolerates that gap.
            transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos, Time.deltaTime * 8);
            if (Mathf.Abs(transform.localPosition.x - targetPos.x) < 0.02f)
            {
                if (Mathf.Abs(transform.localPosition.z - targetPos.z) < 0.02f)
                {
                    posReached = true;
                }
            }
            yield return new WaitForEndOfFrame();
        }
        GetComponent<BoxCollider>().enabled = true;
    }
}
