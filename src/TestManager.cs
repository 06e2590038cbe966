/*
 * Hides its first child once TouchButton's shared jump flag becomes true.
 */
using UnityEngine;

public class TestManager : MonoBehaviour
{
    void Update () 
    {
        if(TouchButton.jump && transform.GetChild(0).gameObject.activeSelf)
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
	}
}
