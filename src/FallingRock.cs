/*
 * Falls at 14 units per second while its first child spins on a random axis, then bursts into
 * particles after 1.35 seconds.
 */
using UnityEngine;

// 第二关最后的岩浆爆炸
public class FallingRock : MonoBehaviour
{
    public GameObject particles; // 特效
    private byte rotateSpeed = 200; // 旋转速度
    private Vector3 dir; // 方向

    void Start()
    {
        Invoke("DestroyRock", 1.35f);
        // Each rotation component is an integer from -200 to 199 degrees per second, because the
        // int overload of Random.Range excludes its maximum.
        dir = new Vector3(Random.Range(-rotateSpeed, rotateSpeed), Random.Range(-rotateSpeed, rotateSpeed), Random.Range(-rotateSpeed, rotateSpeed));
    }

    void Update()
    {
        transform.position += Vector3.down * 14 * Time.deltaTime;
        transform.GetChild(0).Rotate(dir * Time.deltaTime);
    }

    void DestroyRock()
    {
        Instantiate(particles, transform.position, Quaternion.Euler(-90, 0, 0));
        Destroy(gameObject);
    }
}
