/*
 * Moves each child fish forward at 4 units per second. Four times a second it turns a fish around
 * if a raycast hits something within 3 units ahead, and otherwise nudges its pitch and yaw at
 * random. Fish above waterHeight are put back to that height and pitched 10 degrees down. Both
 * steps run only while the water renderer is visible, and OnEnable restarts the loop through
 * Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 鱼群
public class FishAI : MonoBehaviour
{
    public float waterHeight; //水位
    public Renderer waterRenderer;

    void Start()
    {
        // OnEnable runs before Start on the first activation, so the running loop is replaced
        // rather than doubled.
        StopCoroutine("ChangeDirection");
        StartCoroutine("ChangeDirection");
    }

    void Update()
    {
        if (waterRenderer.isVisible)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                //子物体向前游
                transform.GetChild(i).Translate(0, 0, 4 * Time.deltaTime);
            }
        }
    }

    // 改变方向
    IEnumerator ChangeDirection()
    {
        while (true)
        {
            if (waterRenderer.isVisible)
            {
                // 检查前方是否有岩石或墙壁
                for (int i = 0; i < transform.childCount; ++i)
                {
                    Transform child = transform.GetChild(i);

                    if (Physics.Raycast(child.position, child.forward, 3f))
                    {
                        // A 180-degree yaw turn sends the fish straight back the way it came.
                        child.Rotate(0, 180, 0);
                    }
                    else
                    {
                        child.Rotate(Random.Range(-10, 10), Random.Range(-20, 20), 0);
                        // The random turn can add roll, so it is cleared here, keeping only pitch
                        // and yaw.
                        child.rotation = Quaternion.Euler(child.eulerAngles.x, child.eulerAngles.y, 0);
                    }

                    // 若在水面，改变方向
                    if (child.position.y > waterHeight)
                    {
                        child.position = new Vector3(child.position.x, waterHeight, child.position.z);
                        child.rotation = Quaternion.Euler(10, child.eulerAngles.y, 0);
                    }
                }
            }

            // Checking every 0.25 seconds instead of every frame keeps the raycasts down to four
            // per fish per second.
            yield return new WaitForSeconds(0.25f);
        }
    }

    void OnEnable()
    {
        // Coroutines stop when the GameObject is deactivated, so calling Start here brings the
        // steering loop back after reactivation.
        Start();
    }
}
