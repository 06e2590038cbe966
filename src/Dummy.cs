/*
 * Training dummy that turns red and is pushed away from the root of any PlayerAttack collider,
 * then turns white again.
 */
using UnityEngine;

// 木头假人
public class Dummy : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("PlayerAttack"))
        {
            GetComponent<Renderer>().material.color = Color.red;
            GetComponent<Rigidbody>().AddForce((transform.position - other.transform.root.position) * 800);
            // Cancelling any pending reset means repeated hits keep it red until one second after
            // the last hit.
            CancelInvoke();
            Invoke("ResetColor", 1);
        }
    }

    // 恢复颜色
    void ResetColor()
    {
        GetComponent<Renderer>().material.color = Color.white;
    }
}
