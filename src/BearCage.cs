/*
 * Controls a bear cage in a level, and frees the bear when a player attack reaches it under the
 * right conditions. At start it reads the save and turns an already-freed cage transparent. On a
 * qualifying hit it stops the timer, records the bear as saved, plays the freeing animations and
 * fills the End Game panel with the bear's name, time, gold-time gap and coin count. It also
 * updates best records, reports achievements and the leaderboard, writes the save to disk and
 * switches music. An empty cage shows a help text when the player is near, and ResumeGame undoes
 * the end-of-level state.
 */
using UnityEngine;
using UnityEngine.UI;

public class BearCage : MonoBehaviour
{
    /// <summary>
    /// Index shared by savedBears, bestTimes, HubManager.bearNames and HubManager.goldTimes, so it
    /// must be valid in all four.
    /// </summary>
    public byte bearID;
    public Material transparentCage;
    /// <summary>
    /// When true the cage opens only if the player's currentKey equals bearID; when false it needs
    /// at least 140 coins instead.
    /// </summary>
    public bool key = true;
    // If the cage does not contain a bear
    public bool emptyCage = false;
    /// <summary>
    /// Whether the player was inside help range on the previous frame, so the help text is set only
    /// on the frame the player enters.
    /// </summary>
    private bool lastHelpDisplay;
    public AudioClip victoryMusic;

    private void Start()
    {
        // The first two children of child 0 are the cage meshes that get the transparent material.
        if (SaveManager.GetCurrentSave().savedBears[bearID])
        {
            transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material = transparentCage;
            transform.GetChild(0).GetChild(1).GetComponent<Renderer>().material = transparentCage;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // For example, with key false and 139 coins nothing happens, while 140 coins opens the
        // cage; no cage opens while a cinematic is running.
        if (!emptyCage && other.CompareTag("PlayerAttack") && !CinematicManager.instance.isRunning && ((key && PlayerController.instance.currentKey == bearID) || (!key && GameManager.coinCount >= 140)))
        {
            // Player win
            if (!SaveManager.speedrunSave)
            {
                // Speedrun saves skip this, so their timer keeps running.
                GameManager.instance.StopTimer();
            }
            PlayerController.instance.EndLevel();
            // Registers this cage with GameManager before the panel is shown.
            GameManager.instance.SetCurrentCage(this);
            // Only changes the save in memory; SaveFileToDisk below persists it after every record
            // field has been updated.
            SaveManager.GetCurrentSave().savedBears[bearID] = true;
            transform.GetChild(0).GetComponent<Animation>().enabled = true;
            transform.GetChild(0).GetComponent<Animation>().Play();
            transform.GetChild(1).GetComponent<Animator>().SetTrigger("free");
            Transform endGameUI = GameObject.Find("GameManager/Canvas/End Game").transform;
            endGameUI.gameObject.SetActive(true);
            //获取它源gameobject所有component
            Transform[] childs = endGameUI.gameObject.GetComponentsInChildren<Transform>();
            Debug.Log("组件BearCage--------OnTriggerEnter(EndGame)");
            // Walks every transform under the panel, including the panel itself; a node named Rate
            // is hidden and one exact label text is replaced.
            for (int i = 0; i < childs.Length; i++)
            {
                Text txt = childs[i].GetComponent<Text>();
                if (txt != null)
                {
                    if (txt.text == "AUTO AIM")
                    {
                        txt.text = "自动瞄准";
                    }
                    Debug.Log("组件:" + childs[i].name + "---" + childs[i].GetComponent<Text>().text);
                }
                else
                {
                    Debug.Log("组件:" + childs[i].name);
                }
                if (childs[i].name == "Rate")
                {
                    childs[i].gameObject.SetActive(false);
                }
            }
            // The panel layout is fixed by child index: 0/1 title, 1 time, 2 gold time, 3 coins,
            // 4/0 first button.
            endGameUI.GetChild(0).GetChild(1).GetComponent<Text>().text = LanguageManager.GetText("ui_freed") + " " + HubManager.bearNames[bearID] + " !";
            Debug.Log("组件BearCage--------OnTriggerEnter(555)=" + endGameUI.GetChild(0).GetChild(1).GetComponent<Text>().text);
            endGameUI.GetChild(1).GetComponent<Text>().text = LanguageManager.GetText("ui_time") + " : " + GameManager.SecondToTime(GameManager.instance.timer, true);
            Debug.Log("组件BearCage--------OnTriggerEnter(444)=" + endGameUI.GetChild(1).GetComponent<Text>().text);
            // For example, a timer of 95.5 against a gold time of 90 gives 5.5, shown as "+" and
            // 5.5; a faster run shows "-" with the absolute gap.
            float diffTimer = GameManager.instance.timer - HubManager.goldTimes[bearID];
            endGameUI.GetChild(2).GetComponent<Text>().text = LanguageManager.GetText("ui_gold_time") + " : " + GameManager.SecondToTime(HubManager.goldTimes[bearID], true) + " (" + (diffTimer >= 0f ? "+" : "-") + GameManager.SecondToTime(Mathf.Abs(diffTimer), true) + ")";
            Debug.Log("组件BearCage--------OnTriggerEnter(333)=" + endGameUI.GetChild(2).GetComponent<Text>().text);
            endGameUI.GetChild(3).GetComponent<Text>().text = LanguageManager.GetText("ui_coin_count") + " : " + GameManager.coinCount;
            Debug.Log("组件BearCage--------OnTriggerEnter(222)=" + LanguageManager.GetText("ui_coin_count") + " : " + GameManager.coinCount);
            // Gives the first end-game button focus for keyboard or gamepad navigation.
            endGameUI.GetChild(4).GetChild(0).GetComponent<Button>().Select();

            // Cinematic
            CinematicManager.instance.StartCinematic(new Cinematic(string.Empty, (transform.position + transform.rotation * new Vector3(0f, 3f, 6f)), (transform.rotation * Quaternion.Euler(20f, 180f, 0f)).eulerAngles, CameraController.CameraMode.Wait, 99999f, string.Empty, 100));

            // Score
            if (GameManager.instance.timer < SaveManager.GetCurrentSave().bestTimes[bearID] / 100f || SaveManager.GetCurrentSave().bestTimes[bearID] == 0)
            {
                // Best times are stored as whole hundredths of a second, and 0 means no record
                // yet; a timer of 83.456 is stored as 8346.
                SaveManager.GetCurrentSave().bestTimes[bearID] = Mathf.RoundToInt(GameManager.instance.timer * 100f);
                Text timeText = endGameUI.GetChild(1).GetComponent<Text>();
                timeText.text += " " + LanguageManager.GetText("ui_new_best");
                Debug.Log("组件BearCage--------OnTriggerEnter(111)=" + timeText.text);
            }

            // Coin records are indexed by level suffix minus one, and suffix 0 has no coin record;
            // stored values are capped at 150.
            if (GameManager.GetLevelSuffix() != 0 && GameManager.coinCount > SaveManager.GetCurrentSave().bestCoins[GameManager.GetLevelSuffix() - 1])
            {
                SaveManager.GetCurrentSave().bestCoins[GameManager.GetLevelSuffix() - 1] = Mathf.Min(GameManager.coinCount, 150);
                Text coinText = endGameUI.GetChild(3).GetComponent<Text>();
                coinText.text += " " + LanguageManager.GetText("ui_new_best");
                Debug.Log("组件BearCage--------OnTriggerEnter(000)=" + coinText.text);
            }
            if (GameManager.fastRestart)
            {
                GameObject.Find("GameManager/Canvas/End Game/Buttons/Fast Restart").SetActive(true);
            }
            if (CoinDoor.openedThisGame)
            {
                GameObject.Find("GameManager/Canvas/End Game/Buttons/Resume").SetActive(false);
            }

            // Stops this trigger from firing again while the end screen is up.
            GetComponent<BoxCollider>().enabled = false;
            PlayGamesManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_1");
                PlayGamesManager.SetAchievementValue("YOUR_ACHIEVEMENT_ID_2", SaveManager.GetCurrentSave().GetSavedBearsCount(), 10);
                PlayGamesManager.SetAchievementValue("YOUR_ACHIEVEMENT_ID_3", SaveManager.GetCurrentSave().GetSavedBearsCount(), 20);
                // The leaderboard receives milliseconds, so 83.456 seconds becomes 83456.
                HubManager.SetBearLeaderboard(bearID, Mathf.RoundToInt(GameManager.instance.timer * 1000));

            SaveManager.SaveFileToDisk();

            GameManager.instance.SwitchMusic(0);
            GameManager.instance.Create2DSound(victoryMusic, 100f, 100f, 1f, true);
        }
    }

    private void Update()
    {
        if (emptyCage)
        {
            // The squared distance is compared with 40, so the help shows within about 6.3 units.
            Vector3 ptoc = PlayerController.t.position - transform.position;
            float squareDist = 40f;
            transform.GetChild(2).gameObject.SetActive(ptoc.sqrMagnitude < squareDist);

            if (ptoc.sqrMagnitude < squareDist && !lastHelpDisplay)
            {
                transform.GetChild(2).GetComponent<TextMesh>().text = LanguageManager.GetText("cage_help");
                Debug.Log("组件BearCage--------Update()=" + LanguageManager.GetText("cage_help"));
            }
            lastHelpDisplay = (ptoc.sqrMagnitude < squareDist);
        }
    }

        /// <summary>
        /// Hides the panel, ends the cinematic and resumes the player, then deactivates the whole
        /// cage so it cannot be hit again.
        /// </summary>
        public void ResumeGame()
    {
        Debug.Log("组件BearCage--------ResumeGame()");
        GameObject.Find("GameManager/Canvas/End Game").SetActive(false);
        CinematicManager.instance.EndCinematic();
        PlayerController.instance.ResumeLevel();
        GameManager.instance.SwitchMusic(1);
        gameObject.SetActive(false);
    }
}
