/*
 * Cycles a material's emission colour along a gradient by moving a 0–1 offset forward at speed per
 * second.
 */
using UnityEngine;

// 使伪发光
public class EmissionColors : MonoBehaviour
{
    public float speed = 1;
    public Material target; // 目标材质
    public Gradient colors; // 颜色渐变

    private float offset;

    // 光变过程
    void Update()
    {
        offset += speed * Time.deltaTime;
        // Wrapping by subtracting 1 keeps the offset inside the gradient's 0–1 range and continues
        // the cycle smoothly.
        if (offset >= 1)
            offset -= 1;

        target.SetColor("_EmissionColor", colors.Evaluate(offset));
    }
}
