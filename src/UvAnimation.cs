using UnityEngine;

public class UvAnimation : MonoBehaviour
{
    Renderer _renderer;
    float offset = 0f;
    int lastFrame = -1;

    public float speed = 1f;

    void Start()
    {
        _renderer = GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// Called for each camera that renders the object, so the scroll only advances while the object
    /// is being drawn, once a frame however many cameras draw it.
    /// </summary>
    void OnWillRenderObject()
    {
        if (lastFrame == Time.frameCount) return;
        lastFrame = Time.frameCount;
        offset += speed * Time.deltaTime;
        _renderer.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
    }
}
