/*
 * When the player enters the trigger, sets the puzzle to one fixed unsolved layout, unless the
 * puzzle is already solved.
 */
using UnityEngine;

public class SlidingPuzzleReset : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player") || transform.parent.GetComponent<SlidingPuzzle>().win) return;
        // Resulting layout: row 0 holds children 0, 5 and 1; row 1 holds 2, 6 and 7; row 2 holds
        // 3, 4 and the empty cell (2,2), which the SetEmpty call below records.
        transform.parent.GetChild(0).GetComponent<SlidingPuzzlePiece>().SetPos(0, 0);
        transform.parent.GetChild(1).GetComponent<SlidingPuzzlePiece>().SetPos(2, 0);
        transform.parent.GetChild(2).GetComponent<SlidingPuzzlePiece>().SetPos(0, 1);
        transform.parent.GetChild(3).GetComponent<SlidingPuzzlePiece>().SetPos(0, 2);
        transform.parent.GetChild(4).GetComponent<SlidingPuzzlePiece>().SetPos(1, 2);
        transform.parent.GetChild(5).GetComponent<SlidingPuzzlePiece>().SetPos(1, 0);
        transform.parent.GetChild(6).GetComponent<SlidingPuzzlePiece>().SetPos(1, 1);
        transform.parent.GetChild(7).GetComponent<SlidingPuzzlePiece>().SetPos(2, 1);
        transform.parent.GetComponent<SlidingPuzzle>().SetEmpty(2, 2);
    }
}
