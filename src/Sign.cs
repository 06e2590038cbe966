/*
 * Interactive sign: entering its trigger shows a localized help prompt on child 1. Pressing attack
 * while inside and grounded, with no cinematic running, starts a dialogue cinematic built from
 * text, child 0's position and rotation, characterName and pitch.
 */
using UnityEngine;

public class Sign : MonoBehaviour {
    private bool playerIn = false;

    public string text = "[Default Text]";
    public string characterName = "sign";
    public byte pitch = 100;

    void Start() {
        if (this.gameObject.name == "bear sign") {
            // The name comes from HubManager.bearNames at the parent's sibling index, so the array
            // needs an entry for every such position.
            characterName = HubManager.bearNames[this.transform.parent.GetSiblingIndex()];
            Debug.Log("组件Sign--------Start()=" + characterName);
        }
    }

    private void Update() {
        if (playerIn && TouchButton.attack && PlayerController.instance.IsGrounded() && !CinematicManager.instance.isRunning) {
			CinematicManager.instance.StartCinematic(new Cinematic(text, transform.GetChild(0).position, transform.GetChild(0).eulerAngles, CameraController.CameraMode.Wait, 0, characterName, pitch));
			// The prompt is hidden once the cinematic starts.
			transform.GetChild(1).gameObject.SetActive(false);
		}

		// A squared distance of 50 is about 7.07 units; this clears the state even if no exit
		// callback arrives.
		if (playerIn && Vector3.SqrMagnitude(transform.position - PlayerController.t.position) > 50) {
			playerIn = false;
			transform.GetChild(1).gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player")) {
			playerIn = true;
			transform.GetChild(1).gameObject.SetActive(true);
			transform.GetChild(1).gameObject.GetComponent<TextMesh>().text = LanguageManager.GetText("sign_help");
		}
	}
	void OnTriggerExit(Collider other) {
		if (other.CompareTag("Player")) {
			playerIn = false;
			transform.GetChild(1).gameObject.SetActive(false);
		}
	}
}
