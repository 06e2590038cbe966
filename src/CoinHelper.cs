/*
 * While the booster is active, draws a line each frame from the player to the nearest remaining
 * coin, and hides the line once the Coins holder is empty.
 */
using UnityEngine;

public class CoinHelper : MonoBehaviour
{
	LineRenderer lr;
	Transform coinsHolder;
	public static bool boosterActive;

	int nearestCoin = 0;

	// Use this for initialization
	void Start()
	{
		Debug.Log("组件CoinHelper--------Start()");

		// Deactivating here stops Update when the booster is off, and the rest of Start still
		// runs.
		gameObject.SetActive(boosterActive);
		lr = GetComponent<LineRenderer>();
		coinsHolder = GameObject.Find("Coins").transform;
	}

	System.Collections.IEnumerator SearchNearestCoin()
	{
		while (coinsHolder.childCount != 0)
		{
			yield return new WaitForSeconds(1);
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (coinsHolder.childCount == 0)
		{
			lr.enabled = false;
			return;
		}
		int id = 0;
		float minDist = float.PositiveInfinity;
		// Compares squared distances, which avoids square roots and gives the same nearest coin.
		for (int i = 0; i < coinsHolder.childCount; i++)
		{
			float dist = Vector3.SqrMagnitude(PlayerController.t.position - CoinPos(i));
			if (dist < minDist)
			{
				minDist = dist;
				id = i;
			}
		}
		Vector3[] positions = new Vector3[]{
			PlayerController.t.position,
			CoinPos(id)
		};
		lr.SetPositions(positions);
	}

	Vector3 CoinPos(int index)
	{
		// Coins below y -25 are treated as 50 units higher, so a coin at y -30 is measured and
		// drawn at y 20.
		return coinsHolder.GetChild(index).position + (coinsHolder.GetChild(index).position.y < -25 ? new Vector3(0, 50, 0) : Vector3.zero);
	}
}
