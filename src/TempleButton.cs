/*
 * While the player stands on the button, the path is reactivated every physics step, which holds
 * its fade at the start; stepping off restarts the path's sound.
 */
using UnityEngine;

public class TempleButton : MonoBehaviour
 {
	
	public TemplePath path;
	
	void OnTriggerStay (Collider other) {
		if (other.CompareTag ("Player")) {
			path.Activate ();
		}
	}

    void OnTriggerExit(Collider other)
    {
        Debug.Log("组件TempleButton--------OnTriggerExit()");
        if (other.CompareTag("Player"))
            path.StartSound();
    }
 }
