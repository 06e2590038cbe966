/*
 * Pickup for coins and keys. Collect disables the sphere collider and starts a coroutine that
 * pulls the object toward the player while shrinking it. It then credits a coin to GameManager or
 * a key to PlayerController, spawns the effect, plays a sound and destroys itself. Objects tagged
 * Key also spin around y from Start until they are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 可收集的金币和钥匙？
public class Collectible : MonoBehaviour
{
    public GameObject collectFX; // 收集动画
    public AudioClip collectSound;
    public byte keyID; // 如果是钥匙，钥匙ID
    
    void Start()
    {
        if (CompareTag("Key"))
        {
            StartCoroutine("RotateAnimation");
        }
    }

    public void Collect()
    {
        StartCoroutine("CollectAnimation");
        // With the collider off, the pickup can't be touched again while the shrink animation is
        // still running.
        GetComponent<SphereCollider>().enabled = false;
    }

    // 收集动画
    IEnumerator CollectAnimation()
    {
        Transform target = PlayerController.t; // 玩家中心
        float scale = 1f;

        while (scale > 0.1f) // 缩小至0.1
        {
            // Each frame covers a 6×deltaTime share of the remaining gap to half a unit above the
            // player's live position, so it keeps chasing a moving player.
            transform.position = Vector3.LerpUnclamped(transform.position, target.position + Vector3.up * 0.5f,
                Time.deltaTime * 6);
            transform.localScale = new Vector3(scale, scale, scale);
            // Scale falls by 2 per second from 1, so the loop ends after about 0.45 seconds, once
            // scale drops to 0.1 or below.
            scale -= Time.deltaTime * 2;
            yield return new WaitForEndOfFrame();
        }

        if (CompareTag("Coin"))
        {
            GameManager.instance.OnCoinCollected(); // 金币数+1
        }
        else if (CompareTag("Key"))
        {
            PlayerController.instance.CollectKey(keyID); // 钥匙
        }

        Instantiate(collectFX, transform.position, Quaternion.identity); // 特效
        GameManager.instance.Create2DSound(collectSound, 140, 180, 0.6f, false);
        Destroy(gameObject);
    }

    // 旋转动画，只有钥匙转哦
    IEnumerator RotateAnimation()
    {
        while (true)
        {
            transform.eulerAngles += new Vector3(0, 160 * Time.deltaTime, 0);
            yield return new WaitForEndOfFrame();
        }
    }
}
