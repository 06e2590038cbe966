/*
 * Keeps a reward button disabled while a static cooldown shared by every AdButton runs, and shows
 * the seconds left on its first child's Text. After that it enables the button only while
 * AdsManager reports an ad ready. The coroutine restarts on every enable, so the countdown resumes
 * from the shared timestamp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdButton : MonoBehaviour
{
	Button button;

	/// <summary>
	/// Time.time value before which every AdButton stays locked.
	/// </summary>
	public static float nextCoinReward;
	public bool isCoinReward;
	
	// Use this for initialization
	void OnEnable ()
	{
		Debug.Log("组件AdButton-------OnEnable()");
		button = GetComponent<Button>();
		StartCoroutine(CheckReady());
	}

	IEnumerator CheckReady()
	{
		button.interactable = false;
		// Non-coin buttons get null here, so during the cooldown their label reads " - " followed
		// by the time.
		string freeCoinsText = isCoinReward ? LanguageManager.GetText("ui_100coins") : null;
		while (nextCoinReward > Time.time)
		{
			int nextCoinTimer = Mathf.FloorToInt(nextCoinReward - Time.time);
			transform.GetChild(0).GetComponent<Text>().text = freeCoinsText + " - " + GameManager.SecondToTime(nextCoinTimer);
			Debug.Log("组件AdButton--------CheckReady(000)=" + transform.GetChild(0).GetComponent<Text>().text);
			yield return new WaitForSeconds(1);
		}
		transform.GetChild(0).GetComponent<Text>().text = freeCoinsText;
		Debug.Log("组件AdButton--------CheckReady(111)=" + transform.GetChild(0).GetComponent<Text>().text);
		while(gameObject.activeSelf)
		{
			button.interactable = AdsManager.adReady;
			yield return new WaitForSeconds(1);
		}
	}
}
