/*
 * Plays the sound when a UI element is selected or clicked, with different numeric ranges for
 * each; the handlers are virtual so subclasses can extend them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonFX : MonoBehaviour, ISelectHandler, IPointerClickHandler
{
	public AudioClip sound;

	public virtual void OnSelect(BaseEventData data)
	{
		GameManager.instance.Create2DSound(sound, 100, 110, 0.5f);
	}

	public virtual void OnPointerClick(PointerEventData data)
	{
		GameManager.instance.Create2DSound(sound, 70, 80, 0.5f);
	}
}
