/*
 * Runs a two-phase boss encounter as a chain of coroutines. Phase1End plays the first-phase
 * cinematics, switches the level to "Boss 2" and activates the playable boss. Phase2End saves
 * completion and plays the closing sequence, which leads into the "Hub" ending, then the credits,
 * then the save-select scene. LoadArea tracks currentArea so the previously shown area is hidden.
 * The static respawnPoint survives scene reloads and lets Start jump straight to a later phase.
 * Most steps poll CinematicManager.isRunning or a playing Animation once per frame before moving
 * on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HiveBossCinematic : MonoBehaviour {
    public Cinematic phase1Begin;
    public Cinematic phase1End;
    public Cinematic[] phase2Start;
    public Cinematic phase2Begin;
    public Cinematic[] phase2End;
    /// <summary>
    /// Area assumed to be active when the scene starts; the first LoadArea call hides it.
    /// </summary>
    private string currentArea = "Path";
    /// <summary>
    /// 0 starts normally, 1 resumes at Boss 1 and 2 resumes at Boss 2 (see LoadRespawnPoints);
    /// CinematicPhase1 sets it to 2.
    /// </summary>
    public static byte respawnPoint;

    private void Start() {
        if (respawnPoint != 0) { StartCoroutine(LoadRespawnPoints()); }
        Debug.Log("组件" + this.GetType().Name + "--------" + "Start()");
        Transform[] trans = this.gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < trans.Length; i++)
        {
            Text TextComponent = trans[i].GetComponent<Text>();
            if (TextComponent != null)
            {
                // Child texts reading "BETA VERSION" are blanked; every other child is only
                // logged.
                if (TextComponent.text == "BETA VERSION")
                {
                    TextComponent.text = "";
                }
                Debug.Log($"组件:{trans[i].name}---{trans[i].GetComponent<Text>().text}");
            }
            else
            {
                Debug.Log($"组件:{trans[i].name}");
            }

        }
        GameObject.Find("GameManager/Canvas/Player UI/Coins UI").SetActive(false);
    }

    private IEnumerator LoadRespawnPoints() {
        // Defers the jump to the end of the frame, after this frame's Start calls have run.
        yield return new WaitForEndOfFrame();
        switch (respawnPoint) {
            case 1:
                LoadArea("Boss 1");
                GameManager.instance.SwitchMusic(0);
                PlayerController.t.position = new Vector3(250, -3, -72);
                Camera.main.GetComponent<CameraController>().SetCameraPos(new Vector3(250, 0, -80));
                break;
            case 2:
                LoadArea("Boss 2");
                // The Boss 2 objects were just activated; an extra frame passes before
                // FindObjectOfType, which only finds active objects.
                yield return new WaitForEndOfFrame();
                FindObjectOfType<PlayableShicka>().Activate();
                GameManager.instance.SwitchMusic(2);
                Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Fixed;
                break;
            default:
                break;
        }
    }

    public void Phase1End() {
        Debug.Log("组件" + this.GetType().Name + "--------" + "Phase1End()");
        // The player is parked at a fixed point and halted before the cinematic takes over.
        PlayerController.t.position = new Vector3(250, 50, 0);
        PlayerController.instance.StopVelocity();
        GameObject.Find("Level/Boss 1").transform.Find("Phase 1 End Cinematic").gameObject.SetActive(true);
        StartCoroutine(CinematicPhase1());
    }

    IEnumerator CinematicPhase1() {
        yield return new WaitForEndOfFrame();

        CinematicManager.instance.StartCinematic(phase1Begin);
        while (CinematicManager.instance.isRunning) { yield return new WaitForEndOfFrame(); }

        // A Wait-mode cinematic with length 9999 holds the cinematic state while the animation
        // drives the camera; EndCinematic further down releases it.
        CinematicManager.instance.StartCinematic(new Cinematic(string.Empty, Vector3.zero, Vector3.zero, CameraController.CameraMode.Wait, 9999));

        Transform cam = GameObject.Find("Phase 1 End Cinematic").transform.GetChild(0);
        cam.parent.GetComponent<Animation>().Play();
        // Invoke calls by name string, so renaming StopMusic silently breaks this 11.5 second
        // delay.
        Invoke("StopMusic", 11.5f);

        // Each frame the main camera copies the animated child's pose and the scene light copies
        // the animated light's rotation, until the animation stops.
        while (cam.parent.GetComponent<Animation>().isPlaying) {
            Camera.main.transform.SetPositionAndRotation(cam.position, cam.rotation);
            GameObject.Find("Directional Light").transform.rotation = GameObject.Find("Phase 1 End Cinematic/Light").transform.rotation;
            yield return new WaitForEndOfFrame();
        }
        CinematicManager.instance.EndCinematic();
        Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Fixed;
        // Restores the normal light angle after the animated one.
        GameObject.Find("Directional Light").transform.eulerAngles = new Vector3(50, 50, 0);

        CinematicManager.instance.StartCinematic(phase1End);
        while (CinematicManager.instance.isRunning) { yield return new WaitForEndOfFrame(); }

        LoadArea("Boss 2");
        // Set only after the area swap, so a reload from here resumes at Boss 2.
        respawnPoint = 2;

        // The boss is activated only after the whole phase2Start queue has finished.
        CinematicManager.instance.StartCinematicQueue(phase2Start);
        while (CinematicManager.instance.isRunning) { yield return new WaitForEndOfFrame(); }
        GameManager.instance.SwitchMusic(2);
        FindObjectOfType<PlayableShicka>().Activate();
    }

    public void Phase2End() {
        Debug.Log("组件" + this.GetType().Name + "--------" + "Phase2End()");
        GameObject.Find("Level/Boss 2").transform.Find("Phase 2 End Cinematic").gameObject.SetActive(true);
        // The coroutine yields before its first step, so the finalBoss flag is written to disk
        // before any of the cinematic runs.
        FindObjectOfType<PlayableShicka>().Stop();
        StopMusic();
        StartCoroutine(CinematicPhase2());
        SaveManager.GetCurrentSave().finalBoss = true;
        SaveManager.SaveFileToDisk();
    }

    IEnumerator CinematicPhase2() {
        yield return new WaitForEndOfFrame();
        // The boss is placed at a fixed point, turned 180 degrees about Y.
        FindObjectOfType<PlayableShicka>().transform.SetPositionAndRotation(new Vector3(500, -25, 0), Quaternion.Euler(0, 180, 0));
        CinematicManager.instance.StartCinematic(new Cinematic(string.Empty, Vector3.zero, Vector3.zero, CameraController.CameraMode.Wait, 9999));

        Transform cam = GameObject.Find("Phase 2 End Cinematic").transform.GetChild(0);
        cam.parent.GetComponent<Animation>().Play();

        while (cam.parent.GetComponent<Animation>().isPlaying) {
            Camera.main.transform.SetPositionAndRotation(cam.position, cam.rotation);
            yield return new WaitForEndOfFrame();
        }
        CinematicManager.instance.StartCinematicQueue(phase2End);
        while (CinematicManager.instance.isRunning) { yield return new WaitForEndOfFrame(); }
        // Holds the camera at its current pose with a Wait cinematic of length 2 while the fade
        // runs.
        CinematicManager.instance.StartCinematic(new Cinematic(string.Empty, Camera.main.transform.position, Camera.main.transform.eulerAngles, CameraController.CameraMode.Wait, 2));
        float fade = 0;
        // Alpha climbs by deltaTime from 0 to 1, taking about one second; at 60 fps that is
        // roughly 60 frames of the sprite on the camera's first child darkening.
        while (fade < 1) {
            cam.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, fade);
            fade += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        FindObjectOfType<PlayableShicka>().DestroyShicka();
        StartCoroutine(EndingCinematic());
    }

    public IEnumerator EndingCinematic() {
        Debug.Log("组件" + this.GetType().Name + "--------" + "EndingCinematic()");
        LoadArea("Hub");
        // The Hub ending renders with a skybox and no fog.
        Camera.main.clearFlags = CameraClearFlags.Skybox;
        RenderSettings.fog = false;
        GameManager.instance.SwitchMusic(3);
        PlayerController.t.position = new Vector3(-250, 0, 0);
        PlayerController.instance.StopVelocity();

        GameObject.Find("Level").transform.Find("Hub/Ending Cinematic").gameObject.SetActive(true);

        CinematicManager.instance.StartCinematic(new Cinematic(string.Empty, Vector3.zero, Vector3.zero, CameraController.CameraMode.Wait, 9999));
        Transform cam = GameObject.Find("Ending Cinematic").transform.GetChild(0);
        cam.parent.GetComponent<Animation>().Play();
        while (cam.parent.GetComponent<Animation>().isPlaying)
        {
            Camera.main.transform.SetPositionAndRotation(cam.position, cam.rotation);
            yield return new WaitForEndOfFrame();
        }

        // Credits start as soon as the ending animation stops playing.
        StartCredits();
    }

    void StopMusic() {
        Debug.Log("组件" + this.GetType().Name + "--------" + "StopMusic()");
        GameManager.instance.SwitchMusic(0);
    }

    public void StartCredits() {
        Debug.Log("组件" + this.GetType().Name + "--------" + "StartCredits()");
        LoadArea("Credits");
        CinematicManager.instance.EndCinematic();
        // The camera is frozen at a fixed pose, camera input and pause UI are hidden, and pausing
        // is disabled for the credits.
        Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Wait;
        Camera.main.transform.SetPositionAndRotation(new Vector3(-250, 5, -10), Quaternion.identity);
        PlayerController.t.position = new Vector3(-250, 10, 0);
        PlayerController.instance.StopVelocity();
        GameObject.Find("GameManager/Canvas/Player UI/Inputs/Camera").SetActive(false);
        GameObject.Find("GameManager/Canvas/Player UI/Pause").SetActive(false);
        Camera.main.clearFlags = CameraClearFlags.Color;
        GameManager.canPause = false;
        StartCoroutine(CreditsAnim());
    }

    IEnumerator CreditsAnim() {
        Transform credits = GameObject.Find("Credits/Text").transform;
        // The text rises 1.2 world units per second until its local Y reaches 52.5.
        while (credits.localPosition.y < 52.5f) {
            credits.position += new Vector3(0, Time.deltaTime * 1.2f, 0);
            // Wraps the player vertically: above 12 it drops 13, below -2 it rises 13, so a player
            // at 12.5 moves to -0.5 and stays within the credits view.
            if (PlayerController.t.position.y > 12) {
                PlayerController.t.position += new Vector3(0, -13, 0);
            } else if (PlayerController.t.position.y < -2) {
                PlayerController.t.position += new Vector3(0, 13, 0);
            }
            // Any Z drift beyond 0.1 is snapped back to 0.
            if (Mathf.Abs(PlayerController.t.position.z) > 0.1f) {
                PlayerController.t.position = new Vector3(PlayerController.t.position.x, PlayerController.t.position.y, 0);
            }
            yield return new WaitForEndOfFrame();
        }
        // After a 4 second hold the save-select scene is loaded.
        yield return new WaitForSeconds(4);
        SceneManager.LoadScene("save_select");
        Debug.Log("组件" + this.GetType().Name + "--------" + "CreditsAnim()");
    }
    public void LoadArea(string newArea) {
        Debug.Log("组件" + this.GetType().Name + "--------" + "LoadArea()=" + newArea);
        // The new area is enabled before the old one is disabled; both are looked up by child name
        // under "Level", so the names must match exactly.
        GameObject.Find("Level").transform.Find(newArea).gameObject.SetActive(true);
        GameObject.Find("Level").transform.Find(currentArea).gameObject.SetActive(false);
        currentArea = newArea;
    }
}
