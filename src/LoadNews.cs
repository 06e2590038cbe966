/*
 * Downloads news text, a news image and a changelog text over HTTP with Unity's WWW and writes
 * them into the hub UI's scroll views. Update uses the news flag to pick the window and starts the
 * matching coroutines while playerIn and TouchButton.attack are both set. Update sets windowOpened
 * and CloseNews clears it, and every write checks it, so a download that finishes after closing
 * leaves the UI untouched. The trigger callbacks manage playerIn and the prompt on the first
 * child.
 */
using System.Collections;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;

public class LoadNews : MonoBehaviour {
	private bool playerIn = false;
    private bool windowOpened = false;
	/// <summary>
	/// True selects the news window with its text and image downloads; false selects the changelog
	/// window.
	/// </summary>
	public bool news = true;

    private string newsUrl = "http://news-server.example/sba/news.txt";
    private string imageUrl = "http://news-server.example/sba/image.jpg";
    private string changelogUrl = "http://news-server.example/sba/changelog.txt";

	/// <summary>
	/// On success the response replaces the label and is anchored top-left; on failure the error is
	/// appended to whatever the label already shows.
	/// </summary>
	IEnumerator LoadText() {
		using (WWW www = new WWW(newsUrl)) {
			// Yielding the WWW suspends the coroutine until the request completes or fails.
			yield return www;
			if (windowOpened) {
				if (string.IsNullOrEmpty(www.error)) {
					GameObject.Find("Hub UI/News/Viewport/Content/Text").GetComponent<Text>().text = www.text;
					Debug.Log("组件LoadNews-------LoadText()=" + www.text);
					GameObject.Find("Hub UI/News/Viewport/Content/Text").GetComponent<Text>().alignment = TextAnchor.UpperLeft;
				}
				else {
					Text textComponent = GameObject.Find("Hub UI/News/Viewport/Content/Text").GetComponent<Text>();
					textComponent.text += "\nERROR : " + www.error;
					Debug.Log("组件LoadNews-------LoadText(component)=" + textComponent.text);
				}
			}
		}
	}

	IEnumerator LoadImage() {
		using (WWW www = new WWW(imageUrl)) {
			yield return www;
			// Both conditions are needed: a failed download has no usable texture, and a closed
			// window must not be written to.
			if (string.IsNullOrEmpty(www.error) && windowOpened)
				GameObject.Find("Hub UI/News/Viewport/Content/Image").GetComponent<RawImage>().texture = www.texture;
		}
	}

    IEnumerator LoadChangelog() {
        using (WWW www = new WWW(changelogUrl)) {
            yield return www;

            if (windowOpened) {
                if (string.IsNullOrEmpty(www.error)) {
                    GameObject.Find("Hub UI/Changelog/Viewport/Content/Text").GetComponent<Text>().text = www.text;
                    Debug.Log("组件LoadNews-------LoadChangelog()=" + www.text);
					GameObject.Find("Hub UI/Changelog/Viewport/Content/Text").GetComponent<Text>().alignment = TextAnchor.UpperLeft;
                }
                else {
                    Text textComponent = GameObject.Find("Hub UI/Changelog/Viewport/Content/Text").GetComponent<Text>();
                    textComponent.text += "\nERROR : " + www.error;
                    Debug.Log("组件LoadNews-------LoadChangelog(component)=" + textComponent.text);
                }
            }
        }
    }
    void Update() {
		// This check runs every frame the condition holds, so the coroutines are started again on
		// each such frame.
		if (playerIn && TouchButton.attack) {
            GameObject.Find("GameManager/Canvas/Player UI").SetActive(false);
            windowOpened = true;
			if (news) {
				GameObject.Find("Hub UI").transform.Find("News").gameObject.SetActive(false);
				GameObject.Find("Hub UI").transform.Find("News/Exit").GetComponent<Button>().Select();
				StartCoroutine(LoadText());
				StartCoroutine(LoadImage());	
			}
			else {
				GameObject.Find("Hub UI").transform.Find("Changelog").gameObject.SetActive(false);
				GameObject.Find("Hub UI").transform.Find("Changelog/Exit").GetComponent<Button>().Select();
				StartCoroutine(LoadChangelog());
            }
		}
		
	}

	/// <summary>
	/// Hides only the window matching news, then restores the player HUD; clearing windowOpened
	/// makes still-pending downloads discard their results.
	/// </summary>
	public void CloseNews () {
		if (news) {
			Debug.Log("组件LoadNews-------CloseNews(000)");
			GameObject.Find("Hub UI/News").SetActive(false);
		}
		else {
			Debug.Log("组件LoadNews-------CloseNews(111)");
			GameObject.Find("Hub UI/Changelog").SetActive(false);
        }
		GameObject.Find("GameManager/Canvas/Player UI").SetActive(true);
		windowOpened = false;
	}

	void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player")) {
			playerIn = false;
			// Child 0 is expected to carry a TextMesh prompt; GetChild throws if the object has no
			// children.
			transform.GetChild(0).gameObject.SetActive(false);
			transform.GetChild(0).gameObject.GetComponent<TextMesh>().text = "";
			Debug.Log("组件LoadNews-------OnTriggerEnter()=" + LanguageManager.GetText("sign_help"));
		}
	}
	void OnTriggerExit(Collider other) {
		if (other.CompareTag("Player")) {
			playerIn = false;
			transform.GetChild(0).gameObject.SetActive(false);
		}
	}
}
