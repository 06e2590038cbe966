/*
 * Handles a trigger that moves the player between the hub and arcade scenes. When the Player
 * enters, it freezes the player at playerTarget, hides the player UI and opens a confirm panel:
 * Arcade UI/Hub when isExit is set, otherwise Hub UI/Arcade. The panel's buttons call StartArcade,
 * which runs a camera cinematic and particles and loads the other scene three seconds later. They
 * may instead call CancelArcade, which closes the panel and restores the UI and physics.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ArcadeEntrance : MonoBehaviour
{
	public Transform playerTarget;
	public Transform cameraPos;
	public bool isExit;

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			PlayerController.instance.EnablePhysics(false);
			PlayerController.t.SetPositionAndRotation(playerTarget.position, playerTarget.rotation);
			GameObject.Find("GameManager/Canvas/Player UI").SetActive(false);

			if (isExit)
			{
				GameObject.Find("Arcade UI").transform.Find("Hub").gameObject.SetActive(true);
				GameObject.Find("Arcade UI/Hub/Cancel").GetComponent<Button>().Select();
				GameObject.Find("Arcade UI/Hub/Coins UI/Text").GetComponent<Text>().text = "x" + GameManager.coinCount;
				Debug.Log("组件ArcadeEntrance-------OnTriggerEnter(true)=x" + GameManager.coinCount);
			}
			else
			{
				GameObject.Find("Hub UI").transform.Find("Arcade").gameObject.SetActive(true);
				GameObject.Find("Hub UI/Arcade/Go").GetComponent<Button>().Select();

				Debug.Log("组件ArcadeEntrance-------OnTriggerEnter(Arcade)");
				{
					// Walks every Transform under the panel and replaces the "Go" label text; it
					// also logs each child's name and any text.
					Transform[] childs = GameObject.Find("Hub UI").transform.Find("Arcade").gameObject.GetComponentsInChildren<Transform>();
					for (int i = 0; i < childs.Length; i++)
					{
						Text txt = childs[i].GetComponent<Text>();
						if (txt != null)
						{
							if (txt.text == "Go")
								txt.text = "开始!";

							Debug.Log("组件:" + childs[i].name + "---" + childs[i].GetComponent<Text>().text);
						}
						else
						{
							Debug.Log("组件:" + childs[i].name);
						}
					}
				}
			}
		}
	}

	public void StartArcade()
	{
		if (isExit)
		{
			GameObject.Find("Arcade UI/Hub").SetActive(false);
			Debug.Log("组件ArcadeEntrance-------StartArcade(true)");
		}
		else
		{
			Debug.Log("组件ArcadeEntrance-------StartArcade(false)");
			GameObject.Find("Hub UI/Arcade").SetActive(false);
		}

		CinematicManager.instance.StartCinematic(
			new Cinematic(string.Empty,
				cameraPos.position,
				cameraPos.eulerAngles,
				CameraController.CameraMode.Wait,
				10,
				string.Empty,
				100));

		GameManager.instance.SwitchMusic(0);
		PlayerController.instance.ArcadeAnimation();
		// Children at indices 4 and 5 must carry ParticleSystems, or the Play calls fail.
		transform.GetChild(4).GetComponent<ParticleSystem>().Play();
		transform.GetChild(5).GetComponent<ParticleSystem>().Play();

		// Invoke finds the method by its name string, so renaming LoadLevel would stop the scene
		// load.
		Invoke("LoadLevel", 3);
	}

	public void CancelArcade()
	{
		if (isExit)
		{
			Debug.Log("组件ArcadeEntrance-------CancelArcade(true)");
			GameObject.Find("Arcade UI/Hub").SetActive(false);
		}
		else
		{
			Debug.Log("组件ArcadeEntrance-------CancelArcade(false)");
			GameObject.Find("Hub UI/Arcade").SetActive(false);
		}

		GameObject.Find("GameManager/Canvas/Player UI").SetActive(true);
		PlayerController.instance.EnablePhysics(true);
	}

	void LoadLevel()
	{
		if (isExit)
		{
			// On the exit side, the run's coins are added to the saved total and written to disk
			// before the hub loads. A run of 500 or more coins also unlocks an achievement.
			SaveManager.GetCurrentSave().coins += GameManager.coinCount;
			Debug.Log("组件ArcadeEntrance-------LoadLevel(isExit)=" + GameManager.coinCount);
			SaveManager.SaveFileToDisk();

			if (GameManager.coinCount >= 500)
			{
				PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
			}
		}
		GameManager.instance.transform.Find("Canvas/Cinematic/Loading").gameObject.SetActive(true);
		SceneManager.LoadScene(isExit ? "hub" : "arcade");
	}
}
