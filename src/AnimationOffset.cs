using UnityEngine;

public class AnimationOffset : MonoBehaviour
{
	public float startTime;
	public float speed = 1;

	// Use this for initialization
	void Start ()
	{
		// Only the default clip's state is shifted and sped up.
		GetComponent<Animation>()[GetComponent<Animation>().clip.name].time = startTime;
		GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = speed;
	}
}
