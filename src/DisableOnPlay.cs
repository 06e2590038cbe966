/*
 * On its first Start, deactivates its GameObject and then removes this component so it can't run
 * again.
 */
using UnityEngine;

// 开局禁用
public class DisableOnPlay : MonoBehaviour
{
    void Start()
    {
        Debug.Log("组件DisableOnPlay--------Start()");

        gameObject.SetActive(false);

        Destroy(this); // 删掉自身
    }
}
