/*
 * Scales any attached AudioSource's volume by the global SFX setting, then destroys the object
 * after time seconds.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
	public float time;

	private void Start()
	{
		if (GetComponent<AudioSource>() != null)
		{
			GetComponent<AudioSource>().volume *= GameManager.sfxVolume;
		}
		Destroy(gameObject, time);
	}

	public void SoundFX(byte min, byte max)
	{
		// The integer Random.Range excludes max, so min 80 and max 100 give a pitch of 0.80 to
		// 0.99.
		GetComponent<AudioSource>().pitch = Random.Range(min, max) * .01f;
	}
}
