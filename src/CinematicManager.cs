/*
 * Plays queued cinematic shots. Each Cinematic sets the main camera's mode, position and rotation,
 * and types its text letter by letter with voice blips. A shot advances after its duration, or,
 * when its duration is 0, on a tap or a Jump press. StartCinematic and StartCinematicQueue load
 * the queue and show entry 0; ShowCinematic, NextCinematic and EndCinematic then walk
 * currentCinematic through it. EndCinematic restores the saved camera state and player UI, then
 * invokes the method named in endInvoke. The intro flag skips the camera and speaker-name
 * handling.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CinematicManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start and used by triggers to reach this component.
    /// </summary>
    public static CinematicManager instance;

    [HideInInspector]
    public bool isRunning;
    public GameObject cinematicUI;
    public GameObject tipsUI;
    Text cinematicText;
    Text characterText;
    /// <summary>
    /// A byte index into cinematicQueue, so its range is 0..255; EndCinematic resets it to 0.
    /// </summary>
    byte currentCinematic;
    /// <summary>
    /// Captured when a sequence starts and restored in EndCinematic.
    /// </summary>
    Vector3 lastCameraPos;
    CameraController.CameraMode lastCameraMode;
    public GameObject voice;
    /// <summary>
    /// Input is ignored for 0.1 s after each shot is shown.
    /// </summary>
    bool canSkip;
    bool animationRunning;
    public bool intro;
    /// <summary>
    /// Starts empty; Update only indexes it while isRunning is true.
    /// </summary>
    Cinematic[] cinematicQueue = new Cinematic[0];
    [HideInInspector]
    public string endInvoke;
    public int rangeNum;
    void Start()
    {
        instance = this;
        // cinematicUI must have a child named Text.
        cinematicText = cinematicUI.transform.Find("Text").GetComponent<Text>();
        Debug.Log("组件CinematicManager--------Start(cinematicText)=" + cinematicText.text);
        Transform[] childs = this.gameObject.GetComponentsInChildren<Transform>();

        // Walks every Transform under this object, including itself, and logs each one. A label
        // whose text is exactly "AUTO AIM" gets a fixed replacement string.
        for (int i = 0; i < childs.Length; i++)
        {

            var textComponent = childs[i].GetComponent<Text>();
            if (textComponent != null) {
                if (textComponent.text == "AUTO AIM")
                {
                    textComponent.text = "自动瞄准";
                }

                Debug.Log("组件:" + childs[i].name + "---" + childs[i].GetComponent<Text>().text);
            } else {
                Debug.Log("组件:" + childs[i].name);
            }//遍历打印
            
        }

     
        // characterText is only looked up outside the intro, and every use of it is guarded by the
        // same check.
        if (!intro)
        {
            characterText = cinematicUI.transform.Find("Text Background/Character Text").GetComponent<Text>();
            Debug.Log("组件CinematicManager--------Start(characterText)=" + characterText.text);
        }
    }

    /// <summary>
    /// Cancels any pending Invoke, such as an earlier NextCinematic or CanSkip, before showing
    /// entry 0. The array must have at least one entry, because index 0 is read immediately.
    /// </summary>
    public void StartCinematicQueue(Cinematic[] cinematics)
    {
        Debug.Log("组件CinematicManager--------StartCinematicQueue()");

        cinematicQueue = cinematics;
        CancelInvoke();
        ShowCinematic(cinematicQueue[0]);
    }

    public void StartCinematic(Cinematic cinematic)
    {
        Debug.Log("组件CinematicManager--------StartCinematic()");

        // isDisplayNum3 counts calls up to 10. After that, each call draws rangeNum from Range(1,
        // 3), which gives 1 or 2 for ints. An interstitial is requested only when isCanAttack
        // equals "2" and the draw is 2.
        if (AdsManager.instance.isDisplayNum3 < 10)
        {
            AdsManager.instance.isDisplayNum3 += 1;
        }
        else
        {
            rangeNum = UnityEngine.Random.Range(1, 3);
            if (AdsManager.instance.isCanAttack == "2" && rangeNum == 2)
            {
                AdsManager.instance.SwitchInterstitialAD();
            }
        }
        cinematicQueue = new Cinematic[] { cinematic };
        CancelInvoke();
        ShowCinematic(cinematicQueue[0]);
    }

    void ShowCinematic(Cinematic cinematic)
    {
        // Camera state is saved only on the first shot of a sequence, while isRunning is still
        // false, so later shots keep the original values.
        if (!isRunning && !intro)
        {
            lastCameraPos = Camera.main.transform.position;
            lastCameraMode = Camera.main.GetComponent<CameraController>().mode;
        }

        isRunning = true;
        if (!intro) GameManager.instance.playerUI.SetActive(false);

        Debug.Log("组件CinematicManager--------ShowCinematic(000)");
        cinematicUI.SetActive(true);
        // The text background is hidden for shots with no text.
        cinematicUI.transform.Find("Text Background").gameObject.SetActive(cinematic.text != string.Empty);
        cinematicText.text = string.Empty;
        if (!intro)
        {
            // The speaker name is localized, then a few specific results are overwritten with
            // fixed display strings.
            characterText.text = LanguageManager.GetText(cinematic.characterName);
            if (LanguageManager.GetText(cinematic.characterName) == "Shicka")
            {
                characterText.text = "希卡";
            }
            if (LanguageManager.GetText(cinematic.characterName) == "Capitalus")
            {
                characterText.text = "卡布卢斯";
            }
            if (LanguageManager.GetText(cinematic.characterName) == "Capitalos")
            {
                characterText.text = "卡布卢文";
            }
            if (LanguageManager.GetText(cinematic.characterName) == "Sand")
            {
                characterText.text = "熊姐";
            }
            if (LanguageManager.GetText(cinematic.characterName) == "Théo")
            {
                characterText.text = "熊一";
            }
            if (LanguageManager.GetText(cinematic.characterName) == "???")
            {
                characterText.text = "巴伦的兄弟";
            }
            Debug.Log("组件CinematicManager--------ShowCinematic()=" + characterText.text);
            // In Wait mode this pose holds, since CameraController only applies shake in that
            // mode.
            Camera.main.GetComponent<CameraController>().mode = cinematic.cameraMode;
            Camera.main.transform.position = cinematic.position;
            Camera.main.transform.eulerAngles = cinematic.rotation;
        }

        if (cinematic.text != string.Empty)
        {
            // The coroutine is started by name so that StopCoroutine("TextAnimation") can stop it.
            StartCoroutine("TextAnimation");
        }
        // A nonzero duration advances automatically; a duration of 0 waits for input in Update.
        if (cinematic.duration != 0)
        {
            Invoke("NextCinematic", cinematic.duration);
        }

        canSkip = false;
        Invoke("CanSkip", 0.1f);

        // Compares the raw, unlocalized name, so a Capitalus or Capitalos shot makes the shop or
        // the donation panel open when the queue ends.
        if (cinematic.characterName == "Capitalus")
        {
            endInvoke = "OpenShop";
        }
        else if (cinematic.characterName == "Capitalos")
        {
            endInvoke = "OpenDonator";
        }
    }

    public void EndCinematic()
    {
        isRunning = false;
        // Without a GameManager, UI and camera restoration are skipped, but the queue is still
        // reset.
        if (GameManager.instance)
        {
            GameManager.instance.playerUI.SetActive(true);
            cinematicUI.SetActive(false);
            Camera.main.GetComponent<CameraController>().mode = lastCameraMode;

            if (lastCameraMode == CameraController.CameraMode.Free)
            {
                // Free mode goes through SetCameraPos so targetRot's yaw matches the restored
                // position.
                Camera.main.GetComponent<CameraController>().SetCameraPos(lastCameraPos);
            }
            else
            {
                Camera.main.transform.position = lastCameraPos;
            }
            StartCoroutine(ResetShickaTip());
        }
        
        cinematicQueue = new Cinematic[0];
        currentCinematic = 0;
        if (endInvoke != string.Empty)
        {
            // A delay of 0 runs the named method through Invoke; clearing the name afterwards
            // makes it fire once.
            Invoke(endInvoke,0);
            endInvoke = string.Empty;
        }
    }

    void Update()
    {
        // Only shots with a duration of 0 take input; timed shots advance through Invoke.
        if (isRunning && cinematicQueue[currentCinematic].duration == 0)
        {
            // The first press while text is still typing completes the text, and the next press
            // advances to the following shot.
            if ((Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began) || Input.GetButtonDown("Jump"))
            {
                if (canSkip)
                {
                    if (animationRunning)
                    {
                        SkipAnimation();
                    }
                    else
                    {
                        NextCinematic();
                    }
                }
            }
        }
    }

    /// <summary>
    /// With a queue of 3 on its last shot, the index goes from 2 to 3, which fails 3 &lt; 3, so the
    /// sequence ends.
    /// </summary>
    void NextCinematic()
    {
        currentCinematic++;
        StopCoroutine("TextAnimation");
        animationRunning = false;

        if (currentCinematic < cinematicQueue.Length)
        {
            ShowCinematic(cinematicQueue[currentCinematic]);
        }
        else
        {
            EndCinematic();
        }
    }

    void CanSkip()
    {
        canSkip = true;
    }

    /// <summary>
    /// Shows the whole localized text at once, without the letter-by-letter typing.
    /// </summary>
    void SkipAnimation()
    {
        StopCoroutine("TextAnimation");
        cinematicText.text = LanguageManager.GetText(cinematicQueue[currentCinematic].text);
        Debug.Log("组件CinematicManager--------SkipAnimation()=" + cinematicText.text);
        animationRunning = false;
    }

    /// <summary>
    /// Appends one character per wait of 0.01 s, which is at least one frame. A voice blip spawns
    /// on even indices, so on every second character.
    /// </summary>
    IEnumerator TextAnimation()
    {
        animationRunning = true;
        string text = LanguageManager.GetText(cinematicQueue[currentCinematic].text);
        Debug.Log("组件CinematicManager--------TextAnimation()=" + text);
        // When the localized text equals one particular message, a fixed replacement string is
        // typed instead.
        if (LanguageManager.GetText(cinematicQueue[currentCinematic].text) == "[INFO] I'm looking for people to translate the game into languages currently not supported in the game. Contact me at translations@studio.example")
        {
            text = "加油！巴伦，你是最棒的英雄！一定要平安归来，我们大家会等着你。";
        }
        byte pitch = cinematicQueue[currentCinematic].pitch;
        for (int i = 0; i < text.Length; i++)
        {
            cinematicText.text += text[i];

            if (i % 2 == 0)
            {
                GameObject sound = Instantiate(voice, Camera.main.transform.position, Quaternion.identity);
                // Random.Range with ints gives a start offset of 0 to 4 seconds.
                sound.GetComponent<AudioSource>().time = UnityEngine.Random.Range(0, 5);
                // The bounds are 20 on either side of the shot's pitch: 80..120 at the default of
                // 100. The byte casts wrap outside 20..235; for example, pitch 10 gives a lower
                // bound of 246.
                sound.GetComponent<AutoDestroy>().SoundFX((byte)(pitch - 20), (byte)(pitch + 20));
            }

            yield return new WaitForSeconds(0.01f);
        }
        animationRunning = false;
    }

    /// <summary>
    /// Restarts the tip animation from its beginning, with the localized text written into tipsUI's
    /// second child.
    /// </summary>
    public void ShowShickaTip(string txt)
    {
        Debug.Log("组件CinematicManager--------ShowShickaTip(txt)=" + txt);
        if (tipsUI.GetComponent<Animation>().isPlaying)
        {
            tipsUI.GetComponent<Animation>().Stop();
        }
        tipsUI.transform.GetChild(1).GetComponent<Text>().text = LanguageManager.GetText(txt);
        Debug.Log("组件CinematicManager--------ShowShickaTip()=" + LanguageManager.GetText(txt));
        tipsUI.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Plays and then stops at the end of the frame; because Stop rewinds, the tip is left in its
    /// first-frame state.
    /// </summary>
    public IEnumerator ResetShickaTip()
    {
        Debug.Log("组件CinematicManager--------ResetShickaTip()");

        tipsUI.GetComponent<Animation>().Stop();
        tipsUI.GetComponent<Animation>().Play();
        yield return new WaitForEndOfFrame();
        tipsUI.GetComponent<Animation>().Stop();
    }

    /// <summary>
    /// Runs when endInvoke names it at the end of a queue.
    /// </summary>
    void EndTutorial()
    {
        Debug.Log("组件CinematicManager--------EndTutorial()");
        GameObject.Find("Hub UI").GetComponent<HubManager>().HubIntroCinematic();
    }

    /// <summary>
    /// Requests an interstitial when isCanAttack is "1" or "2", then shows the Shop panel. It
    /// selects Cancel so controller navigation starts there, and hides the player UI.
    /// </summary>
    void OpenShop()
    {
        Debug.Log("组件CinematicManager--------OpenShop()");
        if (AdsManager.instance.isCanAttack == "1" || AdsManager.instance.isCanAttack == "2")
        {
            AdsManager.instance.SwitchInterstitialAD();
        }

        GameObject.Find("Hub UI").transform.Find("Shop").gameObject.SetActive(true);
        GameObject.Find("Hub UI").transform.Find("Shop/Cancel").GetComponent<UnityEngine.UI.Button>().Select();
        GameObject.Find("GameManager/Canvas/Player UI").SetActive(false);
    }

    /// <summary>
    /// Same flow as OpenShop for the Donation panel. It also rewrites any label containing "$1.99"
    /// to a fixed string.
    /// </summary>
    void OpenDonator()
    {
        Debug.Log("组件CinematicManager--------OpenDonator()");
        if (AdsManager.instance.isCanAttack == "1" || AdsManager.instance.isCanAttack == "2")
        {
            AdsManager.instance.SwitchInterstitialAD();
        }

        GameObject.Find("Hub UI").transform.Find("Donation").gameObject.SetActive(true);

        Transform[] childs = GameObject.Find("Hub UI").transform.Find("Donation").gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < childs.Length; i++)
        {
            var textComponent = childs[i].GetComponent<Text>();
            if (textComponent != null) {
                if (textComponent.text.Contains("$1.99"))
                {
                    textComponent.text = "观看";
                }
                Debug.Log("组件:" + childs[i].name + "---" + childs[i].GetComponent<Text>().text);
            } else {
                Debug.Log("组件:" + childs[i].name);
            }//遍历打印
        }

        
        GameObject.Find("GameManager/Canvas/Player UI").SetActive(false);
    }
}
