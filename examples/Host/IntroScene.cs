// The intro story: the camera with IntroCamera and its four "intro_cam_<n>" clips, the intro's own
// CinematicManager (intro=true: no camera moves, no character names), the black transition
// overlay, the Skip button that appears after 3 s, and a SettingsManager that only applies the
// saved settings. A tap advances the texts and, once a scene's clip and texts are done, the scene;
// after the last one (or Skip) the hub loads.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Intro()
    {
        AdsObject();
        Kit.Add<Light>("Directional Light");

        // Prefabs live under an inactive holder, so only their copies run.
        Kit.Add<AudioSource>("Prefabs/Voice", a => a.clip = Kit.Clip("voice", 4.5f));
        Kit.Add<AutoDestroy>("Prefabs/Voice", d => d.time = 0.2f);

        // Built before IntroCamera: CinematicManager sets its instance in Start, and IntroCamera's
        // Start already starts a cinematic.
        Kit.Add<Image>("Canvas/Cinematic/Text Background");
        Kit.Text("Canvas/Cinematic/Text");
        Kit.Add<CinematicManager>("Cinematic Manager", c =>
        {
            c.intro = true;
            c.cinematicUI = Kit.At("Canvas/Cinematic");
            c.voice = Kit.At("Prefabs/Voice");
        });

        // The overlay starts black, so the first scene fades in from it.
        Image transition = Kit.Add<Image>("Canvas/Transition", i => i.color = new Color(0, 0, 0, 1));
        GameObject cam = Kit.At("Intro Camera", new Vector3(0, 5, -10));
        cam.tag = "MainCamera";
        Kit.Add<Camera>("Intro Camera");
        Kit.Add<AudioSource>("Intro Camera");
        Kit.Animation("Intro Camera", Kit.AnimClip("intro_cam_0", 4), Kit.AnimClip("intro_cam_1", 4),
            Kit.AnimClip("intro_cam_2", 4), Kit.AnimClip("intro_cam_3", 4));
        IntroCamera intro = Kit.Add<IntroCamera>("Intro Camera", i => i.transition = transition);

        Kit.Button("Canvas/Skip", intro.LoadHub);
        Kit.Text("Canvas/Skip/Text", "Skip");
        Kit.Add<SettingsManager>("Canvas");
        Kit.Off("Prefabs", "Canvas/Cinematic", "Canvas/Skip");
    }
}
