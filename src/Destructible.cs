/*
 * Obstacle that loses one hit point per Hit call and, on reaching zero, spawns particles and
 * destroys itself.
 */
using UnityEngine;

// 可摧毁障碍
public class Destructible : MonoBehaviour
{
    public GameObject destroyParticles; // 销毁效果
    public byte hitPoints = 1; // 生命值

    public void Hit()
    {
        Debug.Log("组件Destructible--------Hit()");
        
        hitPoints--;
        if (hitPoints == 0)
        {
            Instantiate(destroyParticles, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }
}
