/*
 * Draws a line from the player to the cage whose bearID matches the held key, but only while
 * guidance is switched on.
 */
using UnityEngine;

public class KeyHelper : MonoBehaviour {

    private bool hasKey = false;
    private bool activateHelp = true;
    private Vector3 cagePos;

    private LineRenderer lr;

    // Use this for initialization
    void Start ()
    {
        Debug.Log("组件KeyHelper--------Start()");
        lr = GetComponent<LineRenderer>();
        lr.enabled = false;
	}

    private void Update()
    {
        if (hasKey && activateHelp)
        {
            // Redrawn every frame so the line follows the player.
            Vector3[] points = { PlayerController.t.position, cagePos };
            lr.SetPositions(points);
        }
    }

    public void SetCage(int bearID)
    {
        Debug.Log("组件KeyHelper--------SetCage()="+bearID);
        Transform parent = GameObject.Find("Cages").transform;
        // Checks the first 8 children of Cages; if several match, the last one wins.
        for (int i = 0; i < 8; i++)
        {
            if (parent.GetChild(i).GetComponent<BearCage>().bearID == bearID)
            {
                cagePos = parent.GetChild(i).position;
            }
        }
        // cagePos is never cleared, so it is zero only if no call has found a match; in that case
        // the line stays off.
        if (cagePos == Vector3.zero)
        {
            return;
        }
        hasKey = true;
        lr.enabled = activateHelp;
    }

    public void RemoveCage()
    {
        Debug.Log("组件KeyHelper--------RemoveCage()");
        hasKey = false;
        lr.enabled = false;
    }

    public void ToggleHelp(bool activate)
    {
        Debug.Log("组件KeyHelper--------ToggleHelp()" + activate);
        activateHelp = activate;
        // Without a key the line stays off, and SetCage applies the stored setting later.
        if (hasKey)
        {
            lr.enabled = activate;
        }
    }
}
