/*
 * Defines the Cinematic shot record and a trigger volume that plays a list of shots through
 * CinematicManager when entered. Start removes the trigger if it is play-once and already
 * recorded, if its level's coin door is already set in the save, or in the hive level after a
 * respawn point is set. On entry it starts the queue, passes its endInvoke, optionally teleports
 * and stops the player, and records its name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct Cinematic
{
    public string text;
    public Vector3 position;
    public Vector3 rotation;
    public CameraController.CameraMode cameraMode;
    public float duration;
    public string characterName;
    public byte pitch;

    /// <summary>
    /// The defaults give Wait mode (the camera holds the shot pose), a duration of 0 (the shot
    /// waits for input) and a pitch of 100 (voice blips at 80..120).
    /// </summary>
    public Cinematic(string text, Vector3 position, Vector3 rotation, CameraController.CameraMode cameraMode = CameraController.CameraMode.Wait, float duration = 0, string characterName = "", byte pitch=100)
    {
        this.text = text;
        this.position = position;
        this.rotation = rotation;
        this.cameraMode = cameraMode;
        this.duration = duration;
        this.characterName = characterName;
        this.pitch = pitch;
    }
}

public class CinematicTrigger : MonoBehaviour
{
    /// <summary>
    /// Static and keyed by object name, so entries persist across scene loads.
    /// </summary>
    public static List<string> alreadyPlayed = new List<string>();
    public Cinematic[] cinematics;
    public Vector3 newPlayerPosition;
    public float newPlayerAngle;
    public string endInvoke;
    public bool dontPlayAgain;
    public bool isIntro;
    public bool dontDestroy;
    public bool checkCoinDoor;

    void Start()
    {
        if (dontPlayAgain)
        {
            foreach (string s in alreadyPlayed)
            {
                if (s == gameObject.name)
                {
                    Destroy(gameObject);
                }
            }
        }
        // The level suffix is 1-based: suffix 1 reads element 0.
        if (checkCoinDoor && (SaveManager.GetCurrentSave().coinDoors[GameManager.GetLevelSuffix() - 1]))
        {
            Destroy(gameObject);
        }

        if (GameManager.currentLevel == "hive" && HiveBossCinematic.respawnPoint != 0)
        {
            DestroyImmediate(gameObject);
        }
    }

    void OnTriggerEnter()
    {
        if (isIntro && 
            GameManager.fastRestart && GameManager.levelRestarted && GameManager.GetLevelSuffix() != 0)
        {
            // On a fast restart of a level intro, the player is placed 60 units lower and the
            // first shot lasts only 1 s.
            newPlayerPosition += Vector3.down * 60;
            cinematics[0].duration = 1;
        }

        CinematicManager.instance.StartCinematicQueue(cinematics);
        // Assigned after StartCinematicQueue, so it overrides any value ShowCinematic set for the
        // first shot; a later Capitalus or Capitalos shot sets it again.
        CinematicManager.instance.endInvoke = endInvoke;
        // A zero vector means the player is not teleported.
        if (newPlayerPosition != Vector3.zero)
        {
            PlayerController.t.position = newPlayerPosition;
            PlayerController.t.eulerAngles = new Vector3(0, newPlayerAngle, 0);
        }
        PlayerController.instance.StopVelocity();
        if (dontPlayAgain)
        {
            alreadyPlayed.Add(gameObject.name);
        }
        if (!dontDestroy) Destroy(gameObject);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0.5f, 0, 0.4f);
        Gizmos.DrawCube(transform.position, transform.localScale);
        Gizmos.color = Color.yellow;
        Gizmos.DrawRay(newPlayerPosition, Quaternion.Euler(0, newPlayerAngle, 0) * Vector3.forward);
    }
}
