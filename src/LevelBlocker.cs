/*
 * Blocks a level until enough bears are saved, showing the count on its first two child text
 * meshes, and draws its box collider as a red gizmo in the editor.
 */
using UnityEngine;

public class LevelBlocker : MonoBehaviour
{
    public int requiredAmount;
    private void Start()
    {
        int bears = SaveManager.GetCurrentSave().GetSavedBearsCount();
        // Having exactly the required amount removes the blocker.
        if (requiredAmount > bears)
        {
            transform.GetChild(0).GetComponent<TextMesh>().text = bears.ToString();
            transform.GetChild(1).GetComponent<TextMesh>().text = "/" + requiredAmount.ToString();
            Debug.Log("组件LevelBlocker-------Start()=/" + requiredAmount.ToString());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.2f);
        // The matrix carries the collider's local center and size into world space.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
        Gizmos.DrawCube(GetComponent<BoxCollider>().center, GetComponent<BoxCollider>().size);
    }
}
