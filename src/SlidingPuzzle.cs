/*
 * Runs a 3x3 sliding-tile puzzle whose first eight children are the tiles, with the one empty cell
 * tracked in emptyX and emptyY. A tile's trigger calls MovePiece with its sibling index. MovePiece
 * recovers the tile's grid cell from its local position. If the empty cell is next to it, the tile
 * is sent there through SlidingPuzzlePiece.SetPos and the tile's old cell becomes empty. A win
 * check runs one second after the latest move request; on success it spawns a key and blocks
 * further moves. Entering the trigger locks the camera into a top-down view, and leaving it frees
 * the camera.
 */
using UnityEngine;

public class SlidingPuzzle : MonoBehaviour
{
    public GameObject keyPrefab;
    /// <summary>
    /// Grid cell that has no tile, with columns and rows from 0 to 2; (2,2) is the cell left empty
    /// in the solved layout.
    /// </summary>
    int emptyX = 2;
    int emptyY = 2;
    /// <summary>
    /// Set only by CheckForWin; once it is true, MovePiece and SlidingPuzzleReset do nothing.
    /// </summary>
    [HideInInspector]
    public bool win;

    public void MovePiece(int childId)
    {
        if (win)
        {
            return;
        }
        // Reverses SetPos's layout (localX = 3 - 3x, localZ = -3 + 3y) with integer division:
        // localX 3, 0 and -3 give columns 0, 1 and 2, and localZ -3, 0 and 3 give rows 0, 1 and 2.
        int x = 1 - Mathf.RoundToInt(transform.GetChild(childId).localPosition.x) / 3;
        int y = 1 + Mathf.RoundToInt(transform.GetChild(childId).localPosition.z) / 3;
        int dir = 0;
        int dirY = 0;
        // dir and dirY record which neighbour holds the empty cell; for example, a tile at (1,2)
        // with the empty cell at (0,2) gets dir 1 and moves to x - dir = 0.
        if (x - 1 >= 0 && emptyX == x - 1 && emptyY == y)
        {
            dir = 1;
        }
        else
        if (x + 1 < 3 && emptyX == x + 1 && emptyY == y)
        {
            dir = -1;
        }
        else
        if (y - 1 >= 0 && emptyY == y - 1 && emptyX == x)
        {
            dirY = -1;
        }
        else
        if (y + 1 < 3 && emptyY == y + 1 && emptyX == x)
        {
            dirY = 1;
        }
        if (dir != 0 || dirY != 0)
        {
            SetEmpty(x, y);
            transform.GetChild(childId).GetComponent<SlidingPuzzlePiece>().SetPos(x - dir, y + dirY);
        }
        // Restarting the one-second timer on every call means the check runs only after moves stop
        // and slides settle; it is scheduled even when nothing moved.
        CancelInvoke("CheckForWin");
        Invoke("CheckForWin", 1f);
    }

    void CheckForWin()
    {
        bool win = true;
        // The puzzle is solved when child i sits at column i % 3 and row i / 3, for example child
        // 5 at (2,1), which leaves (2,2) empty.
        for (int i = 0; i < 8; i++)
        {
            int x = 1 - Mathf.RoundToInt(transform.GetChild(i).localPosition.x) / 3;
            int y = 1 + Mathf.RoundToInt(transform.GetChild(i).localPosition.z) / 3;

            if (i % 3 != x || i / 3 != y)
            {
                win = false;
            }
        }
        this.win = win;
        if (win)
        {
            GameObject key = Instantiate(keyPrefab, transform.position + Vector3.up * 4, Quaternion.identity);
            key.GetComponent<Collectible>().keyID = 12;
        }
    }

    public void SetEmpty(int x, int y)
    {
        // Clamping keeps the empty cell on the grid for any input; for example, SetEmpty(3, -1)
        // stores (2,0).
        emptyX = Mathf.Clamp(x, 0, 2);
        emptyY = Mathf.Clamp(y, 0, 2);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Wait mode, with the camera 12.5 units above the puzzle and 3 units along its forward
            // axis, pitched 80 degrees down and turned to face back across the board.
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Wait;
            Camera.main.transform.position = transform.position + transform.rotation * new Vector3(0, 12.5f, 3);
            Camera.main.transform.rotation = Quaternion.Euler(80, transform.eulerAngles.y + 180, 0);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Free;
            // The camera is handed back in Free mode from a point 2 units up and 6 units along the
            // puzzle's forward axis from the player.
            Vector3 targetPos = PlayerController.t.position + transform.rotation * new Vector3(0, 2, 6);
            Camera.main.GetComponent<CameraController>().SetCameraPos(targetPos);
        };
    }
}
