/*
 * Heart pickup that disables its collider on Collect, plays a sound and effect and turns grey. It
 * then grows back from nothing to full size over 30 seconds, turns white and can be collected
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 血（爱心）
public class Heart : MonoBehaviour
{
    public AudioClip collectSound;
    public GameObject collectFX;

    // 收集
    public void Collect()
    {
        Debug.Log("组件Heart--------Collect()");
        
        StartCoroutine("CollectAnimation");
    }

    // 收集动画：变灰，慢慢长大，再恢复
    System.Collections.IEnumerator CollectAnimation()
    {
        GetComponent<SphereCollider>().enabled = false;
        GameManager.instance.Create2DSound(collectSound, 140, 180, 1, false);
        Instantiate(collectFX, transform.position, Quaternion.identity);
        GetComponent<MeshRenderer>().material.color = Color.grey;

        // There are 31 steps from scale 0 to 1 in thirtieths, one per second, so the heart is
        // invisible at first, reaches full size after 30 seconds, and is re-enabled one second
        // later.
        for (int count = 0; count <= 30; ++count)
        {
            float r = count / 30f;
            transform.localScale = new Vector3(r, r, r);
            yield return new WaitForSeconds(1);
        }

        GetComponent<MeshRenderer>().material.color = Color.white;
        GetComponent<SphereCollider>().enabled = true;
    }
}
