/*
 * Runs an arena challenge that starts when the player enters the trigger. It fixes the main camera
 * at a set pose and clears every coin except the template. Each Update moves the fireball children
 * and sends any that leave the square back in from a random edge. It adds a copy of the first
 * fireball every 5 seconds and drops coins on a 4x4 grid at an interval that keeps getting
 * shorter. Leaving the trigger frees the camera, deletes every fireball except the first, parks
 * that one outside the arena and clears the direction list.
 */
using System.Collections.Generic;
using UnityEngine;

// 竞技场火球
public class FireArena : MonoBehaviour
{
    private bool isRunning;
    public Vector3 cameraPos; // 竞技场摄像机位置
    public Vector3 cameraRot; // 竞技场摄像机旋转
    private float nextFireball;
    private float nextCoin;
    private float fireballRate;
    private float coinRate;
    /// <summary>
    /// Holds one x/z velocity per fireball child, in the same order as the children; each new
    /// fireball adds an entry first so the indices match.
    /// </summary>
    private List<Vector2> directions = new List<Vector2>();
    private Transform coinsHolder;
    /// <summary>
    /// Half-width of the square in local units: a fireball beyond ±16 on x or z is sent back in
    /// from an edge.
    /// </summary>
    private int arenaSize = 16; // 竞技场大小

    void Start()
    {
        Debug.Log("组件FireArena--------Start()");

        coinsHolder = GameObject.Find("Coins").transform;
    }

    void OnTriggerEnter(Collider other) // 玩家进入竞技场
    {
        if (!isRunning && other.CompareTag("Player"))
        {
            isRunning = true;

            fireballRate = 5;
            coinRate = 3;
            // The template fireball starts with zero velocity; parked at local x 18, it is outside
            // the square, so the first Update sends it in from an edge.
            directions.Add(Vector2.zero);
            nextFireball = Time.time + fireballRate;
            nextCoin = Time.time + coinRate;

            // 摄像机初始化
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Wait;
            Camera.main.transform.position = transform.position + cameraPos;
            Camera.main.transform.eulerAngles = cameraRot;

            // 消除多余金币
            for (int i = 1; i < coinsHolder.childCount; ++i)
            {
                // The loop starts at 1 so child 0 stays, since every later coin drop is a copy of
                // it.
                Destroy(coinsHolder.GetChild(i).gameObject);
            }
            coinsHolder.GetComponent<CoinsAnimation>().UpdateCoins();
        }
    }

    void OnTriggerExit(Collider other) // 玩家离开竞技场
    {
        if (isRunning && other.CompareTag("Player"))
        {
            isRunning = false;

            // 摄像机初始化
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Free;

            // Child 0 is the template fireball and is kept; only the copies are removed.
            for (int i = 1; i < transform.childCount; ++i)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
            // Parking at x 18, past the 16 limit, makes the next run send this fireball in from an
            // edge right away.
            transform.GetChild(0).localPosition = new Vector3(18, 1, 0);
            directions.Clear();
        }
    }

    // 移动火球（改变方向），创造火球，金币下落
    void Update()
    {
        if (isRunning)
        {
            // move fireballs into the arena
            for (int i = 0; i < transform.childCount; ++i)
            {
                transform.GetChild(i).position += new Vector3(directions[i].x, 0, directions[i].y) * Time.deltaTime;
                // 改变移动方向
                if (Mathf.Abs(transform.GetChild(i).localPosition.x) > arenaSize || Mathf.Abs(transform.GetChild(i).localPosition.z) > arenaSize)
                {
                    // Random.Range(0, 5) returns 0–4, so values 3 and 4 both take the last branch,
                    // and the -z edge is picked twice as often as each of the others.
                    byte rand = (byte)Random.Range(0, 5);
                    Vector3 newPos;

                    if(rand == 0) // 重生
                    {
                        newPos = new Vector3(-arenaSize, 2, Random.Range(-arenaSize, arenaSize));
                        // Enters from the -x edge heading +x at 5–14 units per second, drifting -5
                        // to 4 along z.
                        directions[i] = new Vector2(Random.Range(5, 15), Random.Range(-5, 5));
                    }
                    else if(rand == 1)
                    {
                        newPos = new Vector3(Random.Range(-arenaSize, arenaSize), 2, arenaSize);
                        directions[i] = new Vector2(Random.Range(-5, 5), Random.Range(-15, -5));
                    }
                    else if(rand == 2)
                    {
                        newPos = new Vector3(arenaSize, 2, Random.Range(-arenaSize, arenaSize));
                        directions[i] = new Vector2(Random.Range(-5, -15), Random.Range(-5, 5));
                    }
                    else
                    {
                        newPos = new Vector3(Random.Range(-arenaSize, arenaSize), 2, -arenaSize);
                        directions[i] = new Vector2(Random.Range(-5, 5), Random.Range(5, 15));
                    }

                    transform.GetChild(i).localPosition = newPos; // 更换火球位置
                }
            }

            // 火球重生
            if (nextFireball < Time.time)
            {
                // The entry is added before the copy exists, so directions[i] is ready when the
                // new last child moves on the next frame.
                directions.Add(Vector2.zero);
                nextFireball = Time.time + fireballRate;
                Instantiate(transform.GetChild(0).gameObject, new Vector3(0, -10, 0), Quaternion.identity, transform);
            }

            // 金币下落
            if (nextCoin < Time.time && coinsHolder.childCount < 200)
            {
                // The coin interval shrinks by 0.1 per drop from 3 and stops shrinking at about 1
                // second, after roughly 20 drops; no coin drops once 200 exist.
                if (coinRate > 1)
                {
                    coinRate -= 0.1f;
                }

                nextCoin = Time.time + coinRate;
                // pos 0–15 maps to a 4x4 grid at offsets -9, -3, 3, 9; pos 6 gives x 3, z -3.
                int pos = Random.Range(0, 16);
                Instantiate(coinsHolder.GetChild(0).gameObject, transform.position + new Vector3(-9 + (pos % 4) * 6, 2, -9 + Mathf.Floor(pos / 4) * 6), Quaternion.identity, coinsHolder);
                coinsHolder.GetComponent<CoinsAnimation>().UpdateCoins();
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // Draws the arena camera's forward ray in the editor so cameraPos and cameraRot can be
        // placed by eye.
        Gizmos.DrawRay(transform.position + cameraPos, Quaternion.Euler(cameraRot) * Vector3.forward);
    }
}
