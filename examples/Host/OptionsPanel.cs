// The options panel as the scenes hold it: SettingsManager on its owner, and under
// "<options>/Panel/Viewport/Content/" every slider (with its "Label" child) and toggle it looks up,
// each wired to the SettingsManager method the inspector names. Sliders start at the scene's
// values (the settings' defaults), so SetupSlider always gets a change event.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Adds SettingsManager on ownerPath and builds the options panel at optionsPath
    /// (ownerPath + "/Options" in save_select, ownerPath + "/Canvas/Player UI/Pause Menu/Options"
    /// in a game scene). Also builds the help bubble at optionsPath + "/Help Bubble" and a help
    /// button per gameplay toggle.</summary>
    public static SettingsManager Options(string ownerPath, string optionsPath)
    {
        SettingsManager s = Kit.Add<SettingsManager>(ownerPath);
        string c = optionsPath + "/Panel/Viewport/Content/";

        void Slide(string name, float min, float max, float start, UnityAction<float> onChange)
        {
            Slider slider = Kit.Slider(c + name, min, max);
            slider.value = start;
            slider.onValueChanged.AddPersistentListener(onChange);
            Kit.Text(c + name + "/Label");
        }
        Slide("Quality", 0, 3, 1, s.ChangeShadowQuality);
        Slide("Music Volume", 0, 100, 100, s.SetMusicVolume);
        Slide("SFX Volume", 0, 100, 100, s.SetSFXVolume);
        Slide("Camera Sensitivity", 0, 2, 1, s.ChangeCameraSensitivity);
        Slide("Framerate", 0, 2, 2, s.SetTargetFramerate);

        Kit.Toggle(c + "Flowers", s.ToggleFlowers);
        Kit.Toggle(c + "Birds", s.ToggleBirds);
        Kit.Toggle(c + "Timer", s.ShowTimer);
        Kit.Toggle(c + "Key Help", s.ToggleKeyHelp);
        Kit.Toggle(c + "Hide Inputs", s.ToggleHideInputs);
        Kit.Toggle(c + "Fast Restart", s.ToggleFastRestart);
        Kit.Toggle(c + "Shicka Tips Toggle", s.ToggleShickaTips);
        Kit.Toggle(c + "Invert Camera", s.ToggleInvertedCamera);
        // Three toggles with a fixed argument each, as the inspector wires ChangeVehicleControlType(int).
        string[] types = { "Centered", "Split", "Gyro" };
        for (int i = 0; i < 3; i++)
        {
            int type = i;
            Kit.Toggle(c + "Vehicle Controls/" + types[i], _ => s.ChangeVehicleControlType(type));
        }
        Kit.Text(c + "Auto Aim/Label", "AUTO AIM");

        foreach (string name in new[] { "Timer", "Key Help", "Fast Restart", "Shicka Tips Toggle" })
        {
            string key = "help_" + name.ToLowerInvariant().Replace(' ', '_');
            Kit.Button(c + name + "/Help", () => s.ShowHelp(key));
        }
        Kit.Add<Image>(optionsPath + "/Help Bubble");
        Kit.Text(optionsPath + "/Help Bubble/Text");
        Kit.Add<TranslateUI>(optionsPath + "/Help Bubble/Text");
        s.helpBubble = Kit.At(optionsPath + "/Help Bubble");
        return s;
    }
}
