/*
 * Fades path meshes along an AnimationCurve for five seconds after the latest Activate call, and
 * restarts an audio clip when asked.
 */
using UnityEngine;

public class TemplePath : MonoBehaviour {

	public AnimationCurve opacityCurve;
	static float visibleTime = 5f;
	/// <summary>
	/// Static, so one activation drives every TemplePath; it starts at 0, so the curve also plays
	/// during the first five seconds of game time.
	/// </summary>
	static float lastActivation;
	
	Material mat;
    AudioSource source;

	void Start () {
        Debug.Log("组件TemplePath--------Start()");
        // Renderer.material gives this renderer its own material copy, so tinting it leaves other
        // users of the asset unchanged.
        mat = GetComponent<MeshRenderer>().material;
		mat.color = new Color (1, 1, 1, 0);
		source = GetComponent<AudioSource>();
	}
	
	void Update () 
	{
		if (Time.time < lastActivation + visibleTime)
		{
			// The curve input is time scaled to 0 to 1; for example, 2.5 s after activation it
			// evaluates at 0.5. After the window ends, the last colour set stays.
			float opacity = opacityCurve.Evaluate((Time.time - lastActivation) / visibleTime);
			mat.color = new Color (1, 1, 1, opacity);
		}
	}

	public void Activate()
	{
        Debug.Log("组件TemplePath--------Activate()");
        lastActivation = Time.time;
	}

    public void StartSound()
    {
        if (source.isPlaying)
        {
            Debug.Log("组件TemplePath--------StartSound(Stop)");
            source.Stop();
        }
        Debug.Log("组件TemplePath--------StartSound(Play)");
        source.Play();
    }
}
