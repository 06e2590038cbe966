/*
 * Controls a door that opens once the coin count reaches doorCondition, and records it in the
 * save's coinDoors entry for this level. If the save already marks the door open, it opens at
 * Start. Otherwise, at Start the cages behind it are emptied or hidden. Opening destroys the
 * display, sinks the door 2 units per second for 3 seconds, then removes the door and this
 * component.
 */
using System.Collections;
using UnityEngine;

public class CoinDoor : MonoBehaviour
{
	public static byte doorCondition = 60;
	public static bool openedThisGame;
	[HideInInspector]
	public TextMesh doorDisplay;
	Transform door;
	bool doorIsOpening;

	// Use this for initialization
	void Start()
	{
		Debug.Log("组件CoinDoor--------Start()");

		doorDisplay = transform.GetChild(2).GetComponent<TextMesh>();
		door = transform.GetChild(0);

		openedThisGame = false;

		// coinDoors is indexed by the level suffix minus one.
		if (SaveManager.GetCurrentSave().coinDoors[GameManager.GetLevelSuffix() - 1])
		{
			//	开门了
			StartCoroutine("OpenDoor");
		}
		else
		{
			Transform cages = GameObject.Find("Cages").transform;
			// Starting at 1 leaves the first child of Cages untouched.
			for (int i = 1; i < cages.childCount; i++)
			{
				if (cages.GetChild(i).CompareTag("Cage"))
				{
					cages.GetChild(i).GetComponent<BearCage>().emptyCage = true;
					cages.GetChild(i).GetChild(1).gameObject.SetActive(false);
				}
				else
				{
					cages.GetChild(i).gameObject.SetActive(false);
				}
			}
		}
	}

	void Update()
	{
		if (doorIsOpening)
		{
			door.position += Vector3.down * Time.deltaTime * 2;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// doorIsOpening blocks a second trigger during the slide, and afterwards the component no
		// longer exists.
		if (other.CompareTag("Player") && !doorIsOpening && GameManager.coinCount >= doorCondition)
		{
			StartCoroutine("OpenDoor");
			SaveManager.GetCurrentSave().coinDoors[GameManager.GetLevelSuffix() - 1] = true;
			openedThisGame = true;
		}
	}

	IEnumerator OpenDoor()
	{
		Debug.Log("组件CoinDoor--------OpenDoor()");

		doorIsOpening = true;
		Destroy(doorDisplay.gameObject);
		yield return new WaitForSeconds(3);
		doorIsOpening = false;
		Destroy(door.gameObject);
		Destroy(this);
	}
}
