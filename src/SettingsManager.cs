/*
 * Applies and saves the game's player options and keeps the options menu's sliders, toggles and
 * labels in step with PlayerPrefs. In the intro scene, Start applies the stored values directly
 * and stops. Elsewhere it finds the menu under a scene-dependent path and loads each slider and
 * toggle from its pref; the change handlers then apply the setting, store it and rewrite its
 * label. Settings reach other systems through static fields or through GameManager and objects
 * found by name or tag. The tagged object lists are gathered once in Start, so the toggle methods
 * act on the objects present then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//Handles all GUI related activities, especially the settings menu
public class SettingsManager : MonoBehaviour
{
    /// <summary>
    /// Label texts for the options rows are assigned only outside the intro scene, which is why the
    /// setters check intro before writing them.
    /// </summary>
    private GameObject qualityLabel;
    private GameObject musicLabel;
    private GameObject sfxLabel;
    private GameObject cameraSensitivityLabel;
    private GameObject framerateLabel;

    /// <summary>
    /// Filled once in Start from the HD_FX tag; FindGameObjectsWithTag returns only active objects,
    /// so anything inactive at that moment is never toggled.
    /// </summary>
    private GameObject[] hdObjects;

    /// <summary>
    /// Gathered by tag in Start and shown or hidden by ToggleFlowers and ToggleBirds.
    /// </summary>
    private GameObject[] flowers;
    private GameObject[] birds;

    /// <summary>
    /// Tooltip panel that ShowHelp fills and places and that the next left click in Update hides.
    /// </summary>
    public GameObject helpBubble;

    /// <summary>
    /// True when the active scene is "intro", where no options menu is looked up and only the
    /// stored values are applied.
    /// </summary>
    private bool intro;

    // Use this for initialization
    void Start()
    {
        
        
                Debug.Log("组件SettingsManager--------Start()");
                // Every Text under this object is logged, and a caption reading "AUTO AIM" is
                // replaced with a fixed string before any other setup.
                Transform[] childs = this.gameObject.GetComponentsInChildren<Transform>();
                for(int i = 0; i < childs.Length; i++)
                {
                    
                    Text _text = childs[i].GetComponent<Text>();
                    if(_text!=null)
                    {
                        if(_text.text == "AUTO AIM")
                        {
                            _text.text = "自动瞄准";
                        }
                        Debug.Log("组件:" +childs[i].name+"---"+ childs[i].GetComponent<Text>().text);
                    }
                else
                {
                        Debug.Log("组件:" + childs[i].name);
                    }
                }
        intro = SceneManager.GetActiveScene().name == "intro";

        hdObjects = GameObject.FindGameObjectsWithTag("HD_FX");

        flowers = GameObject.FindGameObjectsWithTag("Flowers");
        birds = GameObject.FindGameObjectsWithTag("Birds");

        if (intro)
        {
            // Stored values are clamped to the ranges the setters accept: shadows 0 to 3 (default
            // 1, Low) and framerate 0 to 2 (default 2, which is 60 fps).
            ChangeShadowQuality(Mathf.Clamp(PlayerPrefs.GetInt("shadows", 1), 0, 3));

            SetTargetFramerate(Mathf.Clamp(PlayerPrefs.GetInt("framerate", 2), 0, 2));

            // A missing key takes the options screen's default: flowers and birds shown, volumes 100.
            ToggleFlowers(PlayerPrefs.GetInt("showFlowers", 1) == 1);

            ToggleBirds(PlayerPrefs.GetInt("showBirds", 1) == 1);

            SetMusicVolume(PlayerPrefs.GetInt("music", 100));
            SetSFXVolume(PlayerPrefs.GetInt("sfx", 100));

            // Returning here leaves the label fields null; the setters skip their label updates
            // when intro is true.
            return;
        }

        // In save_select the options panel sits directly under this object, while in other scenes
        // it is nested inside the pause menu.
        string prepend = SceneManager.GetActiveScene().name == "save_select" ? "Options/Panel/Viewport/Content/" : "Canvas/Player UI/Pause Menu/Options/Panel/Viewport/Content/";
        Debug.Log("组件SettingsManager--------Start(str)="+ prepend);
        qualityLabel = transform.Find(prepend + "Quality/Label").gameObject;
        // The stored level reaches the game through the slider's value-change handler rather than
        // through a direct call as in the intro branch.
        SetupSlider(qualityLabel.transform.parent.GetComponent<Slider>(), "shadows", 1);

        musicLabel = transform.Find(prepend + "Music Volume/Label").gameObject;
        SetupSlider(musicLabel.transform.parent.GetComponent<Slider>(), "music", 100);

        sfxLabel = transform.Find(prepend + "SFX Volume/Label").gameObject;
        SetupSlider(sfxLabel.transform.parent.GetComponent<Slider>(), "sfx", 100);

        // SetupToggleButton sets the toggle from the pref and returns the same value, which is
        // then applied directly; the setter writes the pref back, so a missing key is saved with
        // its default.
        ToggleFlowers(SetupToggleButton(prepend + "Flowers", "showFlowers", true));

        ToggleBirds(SetupToggleButton(prepend + "Birds", "showBirds", true));

        ShowTimer(SetupToggleButton(prepend + "Timer", "showTimer", false));

        ToggleKeyHelp(SetupToggleButton(prepend + "Key Help", "keyHelp", true));
        ToggleHideInputs(SetupToggleButton(prepend + "Hide Inputs", "hideInputs", false));
        ToggleFastRestart(SetupToggleButton(prepend + "Fast Restart", "speedrunMode", false));
        ToggleShickaTips(SetupToggleButton(prepend + "Shicka Tips Toggle", "shickaTips", true));
        ToggleInvertedCamera(SetupToggleButton(prepend + "Invert Camera", "invertCamera", false));

        cameraSensitivityLabel = transform.Find(prepend + "Camera Sensitivity/Label").gameObject;
        // Sensitivity defaults to step 1, the middle of the three steps ChangeCameraSensitivity
        // handles.
        SetupSlider(cameraSensitivityLabel.transform.parent.GetComponent<Slider>(), "cameraSensitivity", 1);

        framerateLabel = transform.Find(prepend + "Framerate/Label").gameObject;
        SetupSlider(framerateLabel.transform.parent.GetComponent<Slider>(), "framerate", 2);

        if (GameManager.instance != null)
        {
            // The vehicle-controls pref (default 0) picks which child toggle of the group is
            // switched on, so child order has to follow the type numbers used by
            // ChangeVehicleControlType.
            GameObject.Find(prepend + "Vehicle Controls").transform.GetChild(PlayerPrefs.GetInt("vehicleControls")).GetComponent<Toggle>().isOn = true;
        }

        helpBubble.SetActive(false);
    }

    private void Update()
    {
        // Any left click closes an open help bubble; in the intro scene the bubble is not handled.
        if (intro || !helpBubble.activeSelf) return;

        if (Input.GetMouseButtonDown(0))
        {
            helpBubble.SetActive(false);
        }
    }

    /// <summary>
    /// Looks the toggle up by path under this object and reads the pref as 1 or 0, with a missing
    /// key giving defaultState.
    /// </summary>
    private bool SetupToggleButton(string toggle, string pref, bool defaultState)
    {
        transform.Find(toggle).GetComponent<Toggle>().isOn = PlayerPrefs.GetInt(pref, defaultState ? 1 : 0) == 1;

        return PlayerPrefs.GetInt(pref, defaultState ? 1 : 0) == 1;
    }

    /// <summary>
    /// Loads an int pref into a slider, clamped to the slider's range; for example, a stored 5 on a
    /// 0 to 3 slider becomes 3. A default of 0 makes the method do nothing.
    /// </summary>
    private void SetupSlider(Slider slider, string pref, int defaultValue)
    {
        if (defaultValue == 0) return;

        float value = Mathf.Clamp(PlayerPrefs.GetInt(pref, defaultValue), slider.minValue, slider.maxValue);

        // Setting a slider to its current value raises no onValueChanged. Moving it to the far end
        // of its range first forces the handler to run when the real value is set below.
        if(slider.value == value)
        {
            
            
            
            // For example, with a 0 to 3 slider already at 3, it is first moved to 0 and then back
            // to 3, so the handler runs with 0 and then with 3, ending on the stored value.
            slider.value = value == slider.minValue ? slider.maxValue : slider.minValue;
        }

        slider.value = value;
    }
    
    /// <summary>
    /// Switches language and refreshes every TranslateUI text, then rebuilds the labels that
    /// combine translated words with current values, since those are composed here.
    /// </summary>
    public void ChangeLanguage(string newLanguage)
    {
        Debug.Log("组件SettingsManager--------ChangeLanguage()="+ newLanguage);
        LanguageManager.SetLanguage(newLanguage);

        TranslateUI[] texts = FindObjectsOfType<TranslateUI>();
        
        foreach (var text in texts)
        {
            text.UpdateText();
        }
        

        // The quality name key is the prefix plus the stored level; for example, level 2 reads
        // "ui_quality2".
        qualityLabel.GetComponent<Text>().text = LanguageManager.GetText("ui_quality") + " : " + LanguageManager.GetText("ui_quality" + PlayerPrefs.GetInt("shadows"));
        Debug.Log("组件SettingsManager--------ChangeLanguage(qualityLabel)=" + qualityLabel.GetComponent<Text>().text);

        int camSensLabelIndex = PlayerPrefs.GetInt("cameraSensitivity");
        
        // Sensitivity reuses the quality names: steps 0 and 1 read ui_quality0 and ui_quality1,
        // while step 2 reads ui_quality3, the High name.
        cameraSensitivityLabel.GetComponent<Text>().text = LanguageManager.GetText("ui_camera_sensitivity") + " : " + LanguageManager.GetText("ui_quality" + (camSensLabelIndex != 2 ? camSensLabelIndex : 3));
        Debug.Log("组件SettingsManager--------ChangeLanguage(cameraSensitivityLabel)=" + cameraSensitivityLabel.GetComponent<Text>().text);
        framerateLabel.GetComponent<Text>().text = LanguageManager.GetText("ui_framerate") + " : " + Application.targetFrameRate.ToString() + " 帧" ; 
        Debug.Log("组件SettingsManager--------ChangeLanguage(framerateLabel)=" + framerateLabel.GetComponent<Text>().text);
        // Volumes are held from 0 to 1 on GameManager, so 0.5 shows as 50%.
        musicLabel.GetComponent<Text>().text = LanguageManager.GetText("ui_music") + " : " + Mathf.RoundToInt(GameManager.musicVolume * 100) + "%";
        Debug.Log("组件SettingsManager--------ChangeLanguage(musicLabel)=" + musicLabel.GetComponent<Text>().text);
        sfxLabel.GetComponent<Text>().text = LanguageManager.GetText("ui_sfx_volume") + " : " + Mathf.RoundToInt(GameManager.sfxVolume * 100) + "%";
        Debug.Log("组件SettingsManager--------ChangeLanguage(sfxLabel)=" + sfxLabel.GetComponent<Text>().text);

        if(GameObject.Find("Menu Manager") != null)
        {
            
                    // Save slot names are refreshed when the main menu controller is present, so
                    // they also switch language.
                    GameObject.Find("Menu Manager").GetComponent<MainMenuController>().UpdateSaveNames();
            
        }
    }
    
    /// <summary>
    /// The level arrives as a float from a slider and is truncated by the int cast, so 2.7 selects
    /// Medium. Levels outside 0 to 3 match no case but are still stored.
    /// </summary>
    public void ChangeShadowQuality(float newQuality)
    {
        Debug.Log("组件SettingsManager--------ChangeShadowQuality(newQuality)=" + newQuality);
        // In level_4, real-time shadows are always off and only the projector shadows are
        // switched, leaving HD effects, terrain detail and trees unchanged.
        if (SceneManager.GetActiveScene().name == "level_4")
        {
            GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.None;

            ToggleShadowProjectors(newQuality >= 1);
        }
        else {
        
        switch ((int)newQuality)
        {
            //  None
            case 0:
                GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.None;

                ToggleShadowProjectors(false);

                ToggleHD_FX(false);

                ToggleTerrainDetail(false);

                ToggleHDTrees(false);
                break;
            //  Low
            case 1:
                GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.None;

                // Low replaces real-time light shadows with the "Shadow" projectors, which Medium
                // and High turn off again.
                ToggleShadowProjectors(true);

                ToggleHD_FX(false);

                ToggleTerrainDetail(true);

                ToggleHDTrees(false);
                break;
            //  Medium
            case 2:
                GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.Hard;
                GameObject.Find("Directional Light").GetComponent<Light>().shadowResolution = UnityEngine.Rendering.LightShadowResolution.Low;

                // Medium limits shadows to 30 units with no cascades, while High uses 80 units and
                // two cascades.
                QualitySettings.shadowDistance = 30;
                QualitySettings.shadowCascades = 0;

                ToggleShadowProjectors(false);

                ToggleHD_FX(true);

                ToggleTerrainDetail(true);

                ToggleHDTrees(true);
                break;
            //  High
            case 3:
                GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.Soft;
                GameObject.Find("Directional Light").GetComponent<Light>().shadowResolution = UnityEngine.Rendering.LightShadowResolution.High;

                QualitySettings.shadowDistance = 80;
                QualitySettings.shadowCascades = 2;

                ToggleShadowProjectors(false);

                ToggleHD_FX(true);

                ToggleTerrainDetail(true);

                ToggleHDTrees(true);
                break;
        }

        }

        // The truncated level is saved, so the stored value matches the case that was applied.
        PlayerPrefs.SetInt("shadows", (int)newQuality);

        if (!intro)
        {
            qualityLabel.GetComponent<Text>().text = LanguageManager.GetText("ui_quality") + " : " + LanguageManager.GetText("ui_quality" + (int)newQuality);
            Debug.Log("组件SettingsManager--------ChangeShadowQuality(qualityLabel)=" + qualityLabel.GetComponent<Text>().text);
        }
    }

    /// <summary>
    /// Only projectors on objects named "Shadow" are switched. The distance coroutine is started
    /// and stopped by name so that StopCoroutine can find it.
    /// </summary>
    void ToggleShadowProjectors(bool active)
    {
        Projector[] projectors = GameObject.FindObjectsOfType<Projector>();

        foreach (var projector in projectors)
        {
            if (projector.gameObject.name == "Shadow")
            {
                projector.enabled = active;
            }
        }

        if (active)
        {
            StartCoroutine("CheckProjectorDistances");
        }
        else
        {
            StopCoroutine("CheckProjectorDistances");
        }
    }

    /// <summary>
    /// Runs until stopped, rechecking once a second and enabling only Shadow projectors within the
    /// square root of 600 (about 24.5 units) of the main camera. At 20 units the squared distance
    /// is 400 and the projector is on; at 25 it is 625 and off. Projectors created later are picked
    /// up on the next pass.
    /// </summary>
    IEnumerator CheckProjectorDistances()
    {
        while (true)
        {
            Projector[] projectors = GameObject.FindObjectsOfType<Projector>();
            Vector3 camPosition = Camera.main.transform.position;

            for (int i = 0; i < projectors.Length; i++)
            {
                if (projectors[i].gameObject.name == "Shadow")
                {
                    projectors[i].enabled = Vector3.SqrMagnitude(projectors[i].transform.position - camPosition) < 600;
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Maps the slider step to a static drag multiplier: 0 gives 0.5, 1 gives 1 and 2 gives 2.
    /// Other values keep the current multiplier but are still saved and labeled.
    /// </summary>
    public void ChangeCameraSensitivity(float newSensitivity)
    {
        Debug.Log("组件SettingsManager--------ChangeCameraSensitivity(newSensitivity)=" + newSensitivity);
        switch ((int)newSensitivity)
        {
            //  Low
            case 0:
                CameraController.cameraDragSensitivity = 0.5f;
                break;
            //  Medium
            case 1:
                CameraController.cameraDragSensitivity = 1f;
                break;
            //  High
            case 2:
                CameraController.cameraDragSensitivity = 2f;
                break;
            //  Invalid
            default:
                break;
        }

        PlayerPrefs.SetInt("cameraSensitivity", (int)newSensitivity);

        cameraSensitivityLabel.GetComponent<Text>().text = LanguageManager.GetText("ui_camera_sensitivity") + " : " + LanguageManager.GetText("ui_quality" + ((int)newSensitivity != 2 ? (int)newSensitivity : 3));
        Debug.Log("组件SettingsManager--------ChangeCameraSensitivity(cameraSensitivityLabel)=" + cameraSensitivityLabel.GetComponent<Text>().text);

    }

    /// <summary>
    /// Acts only when GameManager exists; otherwise nothing changes, not even the pref. Type 0
    /// centers both on-screen input groups, and type 1 moves the vertical group 840 units right and
    /// the horizontal group 840 units left. Type 2 leaves them in place and enables gyro steering;
    /// any other type turns gyro off.
    /// </summary>
    public void ChangeVehicleControlType(int type)
    {
        if (GameManager.instance == null) return;

        if (type == 0)
        {
            transform.Find("Canvas/Player UI/Vehicle Inputs/Vertical").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            transform.Find("Canvas/Player UI/Vehicle Inputs/Horizontal").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
        else if (type == 1)
        {
            transform.Find("Canvas/Player UI/Vehicle Inputs/Vertical").GetComponent<RectTransform>().anchoredPosition = new Vector2(840, 0);
            transform.Find("Canvas/Player UI/Vehicle Inputs/Horizontal").GetComponent<RectTransform>().anchoredPosition = new Vector2(-840, 0);
        }

        VehicleController.gyroControls = type == 2;

        PlayerPrefs.SetInt("vehicleControls", type);
    }

    public void ToggleHideInputs(bool active)
    {
        Debug.Log("组件SettingsManager--------ToggleHideInputs(active)="+ active.ToString());
        // Inputs are hidden through GameManager only when it exists, but the pref is saved either
        // way.
        if (GameManager.instance != null)
        {
            GameManager.instance.ToggleHideInputs(active);
        }
        
        PlayerPrefs.SetInt("hideInputs", active ? 1 : 0);
    }

    public void ToggleFastRestart(bool active)
    {
        Debug.Log("组件SettingsManager--------ToggleFastRestart(active)=" + active.ToString());
        // Fast restart stays off on a speedrun save, while the pref keeps the player's own choice.
        GameManager.fastRestart = active && !SaveManager.speedrunSave;

        PlayerPrefs.SetInt("speedrunMode", active ? 1 : 0);
    }

    public void ToggleShickaTips(bool active)
    {
        Debug.Log("组件SettingsManager--------ToggleShickaTips(active)="+ active.ToString());
        // ShickaTipTrigger checks this static flag before showing a tip.
        ShickaTipTrigger.activated = active;

        PlayerPrefs.SetInt("shickaTips", active ? 1 : 0);
    }

    public void ToggleInvertedCamera(bool active)
    {
        Debug.Log("组件SettingsManager--------ToggleInvertedCamera(active)=" + active.ToString());
        CameraController.invertCamera = active;

        PlayerPrefs.SetInt("invertCamera", active ? 1 : 0);
    }

    void ToggleHD_FX(bool active)
    {
        foreach (var fx in hdObjects)
        {
            fx.SetActive(active);
        }
    }

    void ToggleTerrainDetail(bool active)
    {
        // Scenes without an object named Terrain are skipped.
        if (GameObject.Find("Terrain") != null)
        {
            GameObject.Find("Terrain").GetComponent<Terrain>().drawTreesAndFoliage = active;
        }
    }

    public void ToggleFlowers(bool active)
    {
        Debug.Log("组件SettingsManager--------ToggleFlowers(active)=" + active.ToString());
        foreach (var flower in flowers)
        {
            flower.SetActive(active);
        }

        PlayerPrefs.SetInt("showFlowers", active ? 1 : 0);
    }
    public void ToggleBirds(bool active)
    {
        Debug.Log("组件SettingsManager--------ToggleBirds(active)=" + active.ToString());
        foreach (var bird in birds)
        {
            // Entries destroyed since Start become null and are skipped.
            if (bird != null)
            {
                bird.SetActive(active);
            }
        }

        PlayerPrefs.SetInt("showBirds", active ? 1 : 0);
    }

    public void ShowTimer(bool show)
    {
        Debug.Log("组件SettingsManager--------ShowTimer(show)=" + show.ToString());
        if (GameManager.instance != null)
        {
            GameManager.instance.ShowTimer(show);
        }

        PlayerPrefs.SetInt("showTimer", show ? 1 : 0);
    }

    public void ToggleKeyHelp(bool toggle)
    {
        Debug.Log("组件SettingsManager--------ToggleKeyHelp(toggle)=" + toggle.ToString());
        if (GameObject.Find("Key Helper") != null)
        {
            GameObject.Find("Key Helper").GetComponent<KeyHelper>().ToggleHelp(toggle);
        }

        PlayerPrefs.SetInt("keyHelp", toggle ? 1 : 0);
    }

    public void ToggleHDTrees(bool active)
    {
        Debug.Log("组件SettingsManager--------ToggleHDTrees(active)="+ active.ToString());
        // The static flag is set even when no TreesManager exists, and an existing one is told to
        // refresh its render mode.
        TreesManager.hdMode = active;
        if(FindObjectOfType<TreesManager>() != null)
        {
            FindObjectOfType<TreesManager>().UpdateRenderMode();
        }
    }

    /// <summary>
    /// The level is clamped and then rounded, so 1.6 gives index 2 (60 fps) and -1 gives 0 (15
    /// fps); the index, not the rate, is saved.
    /// </summary>
    public void SetTargetFramerate(float level)
    {
        int index = Mathf.RoundToInt(Mathf.Clamp(level, 0, 2));

        int[] options = { 15, 30, 60 };


        Application.targetFrameRate = options[index];

        PlayerPrefs.SetInt("framerate", index);


        if (!intro)
        {
            framerateLabel.GetComponent<Text>().text = LanguageManager.GetText("ui_framerate") + " : " + options[index].ToString() + " 帧"; 
            Debug.Log("组件SettingsManager--------SetTargetFramerate(framerateLabel)=" + framerateLabel.GetComponent<Text>().text);
        }
    }

    /// <summary>
    /// Volume arrives on a 0 to 100 scale: 75 sets the main camera's AudioSource and
    /// GameManager.musicVolume to 0.75 and saves 75.
    /// </summary>
    public void SetMusicVolume(float volume)
    {
        Camera.main.GetComponent<AudioSource>().volume = volume / 100;

        GameManager.musicVolume = volume / 100;

        PlayerPrefs.SetInt("music", Mathf.RoundToInt(volume));

        if (!intro)
        {
            musicLabel.GetComponent<Text>().text = LanguageManager.GetText("ui_music") + " : " + Mathf.RoundToInt(volume) + "%";
            Debug.Log("组件SettingsManager--------SetMusicVolume(musicLabel)=" + musicLabel.GetComponent<Text>().text);
        }
    }

    public void SetSFXVolume(float volume)
    {
        // Only GameManager.sfxVolume is set; no AudioSource is changed here.
        GameManager.sfxVolume = volume / 100;

        PlayerPrefs.SetInt("sfx", Mathf.RoundToInt(volume));

        if (!intro)
        {
            sfxLabel.GetComponent<Text>().text = LanguageManager.GetText("ui_sfx_volume") + " : " + Mathf.RoundToInt(volume) + "%";
            Debug.Log("组件SettingsManager--------SetSFXVolume(sfxLabel)=" + sfxLabel.GetComponent<Text>().text);
        }
    }

    /// <summary>
    /// Sets the text key on the bubble's first child, refreshes that text and shows the bubble at
    /// the mouse position; Update hides it on the next left click.
    /// </summary>
    public void ShowHelp(string newKey)
    {
        if (helpBubble == null) return;

        helpBubble.transform.GetChild(0).GetComponent<TranslateUI>().key = newKey;
        Debug.Log("组件SettingsManager--------ShowHelp(newKey)=" + newKey);
        helpBubble.transform.GetChild(0).GetComponent<TranslateUI>().UpdateText();
        helpBubble.SetActive(true);
        helpBubble.transform.position = Input.mousePosition;
    }
}
