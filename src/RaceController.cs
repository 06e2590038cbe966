/*
 * Runs a looping time trial for the quad bike around the child transforms of waypoints, with only
 * one child active at a time. WaypointTriggered is called when the active waypoint is reached and
 * advances the index. Each return to index 1 completes a lap: it records the best time, spawns
 * coins scaled to lap speed and restarts the timer. Reset puts the bike back at its start and
 * rearms the course through WaypointTriggered.
 */
using UnityEngine;

public class RaceController : MonoBehaviour
{
	public Transform waypoints;
	private Vector3 vehicleStart;
	/// <summary>
	/// Index of the only waypoint child left active.
	/// </summary>
	private int nextWaypoint;

	private float time;
	private float bestTime;
	public TextMesh txt;
	private bool raceStarted;

	private Transform coinsHolder;

	private void Start() {
        Debug.Log("组件RaceController--------Start()");
        coinsHolder = GameObject.Find("Coins").transform;
		vehicleStart = GameObject.Find("Quad Bike").transform.position;
		Reset();
	}

	private void Update()
	{
		if (raceStarted)
		{
			time += Time.deltaTime;
			// The timer text shows only while the player is in a vehicle.
			txt.gameObject.SetActive(PlayerController.instance.inVehicle);
            if (txt.gameObject.activeSelf)
            {
                txt.text = "当前时间: " + GameManager.SecondToTime(time, true) + "\n最佳时间: " + GameManager.SecondToTime(bestTime, true);
            }
		}
	}

	public void WaypointTriggered()
	{
		nextWaypoint++;
		if (nextWaypoint >= waypoints.childCount)
		{
			nextWaypoint = 0;
		}
		
		// Reaching index 1 after the start means waypoint 0 was passed again, finishing a lap; a
		// bestTime of 0 means no lap has been recorded yet.
		if (raceStarted && nextWaypoint == 1)
		{
			if (bestTime > time || bestTime == 0)
				bestTime = time;
			if (coinsHolder.childCount < 200) {
                // The count is 25·e^(-(time-27)/10), rounded up and clamped to 4..30: a 27 s lap
                // gives 25, a 40 s lap gives 7, and a 20 s lap hits the cap of 30.
                int coinsToSpawn = Mathf.Clamp(Mathf.CeilToInt(Mathf.Exp((time - 27) * -0.1F) * 25), 4, 30);
                for (int i = 0; i < coinsToSpawn; i++)
                    Instantiate(coinsHolder.GetChild(0), transform.position + new Vector3(i % 2 != 0 ? 1 : -1, 2, 5 + (i / 2) * 4), Quaternion.identity, coinsHolder);
            }
			coinsHolder.GetComponent<CoinsAnimation>().UpdateCoins();
			time = 0;
		}
		
		// The first pass through waypoint 0 only starts the timer, because the lap check above saw
		// raceStarted false.
		if (!raceStarted)
		{
			raceStarted = true;
		}

		for (int i = 0; i < waypoints.childCount; i++)
		{
			waypoints.GetChild(i).gameObject.SetActive(nextWaypoint == i);
		}
	}

	public void Reset()
	{
		GameObject.Find("Quad Bike").transform.SetPositionAndRotation(vehicleStart, Quaternion.identity);
		GameObject.Find("Quad Bike").GetComponent<Rigidbody>().velocity = Vector3.zero;
		GameObject.Find("Quad Bike").GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

		time = 0;
		// Starting at -1 makes the next call advance to 0 and activate only the first waypoint;
		// raceStarted is cleared afterwards because that call sets it.
		nextWaypoint = -1;
		WaypointTriggered();

		raceStarted = false;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0, 1, 0, 0.4F);
		
		for (int i = 0; i < waypoints.childCount; i++)
		{
			// Each waypoint child needs a BoxCollider, whose bounds size the gizmo cube.
			Gizmos.DrawCube(waypoints.GetChild(i).position, waypoints.GetChild(i).GetComponent<BoxCollider>().bounds.size);
		}
	}
}
