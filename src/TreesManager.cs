/*
 * Switches leaf materials between fast and fancy, and in HD mode sways the leaves by moving
 * vertices. Start caches the first tree's leaf vertices, except in the scene named intro. Update
 * offsets those vertices every frame and assigns that one mesh to every tree, so all trees share
 * one animated mesh. In fast mode, UpdateRenderMode writes the cached vertices back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TreesManager : MonoBehaviour
{
    public static bool hdMode;
    public Material fastLeaves;
    public Material fancyLeaves;
    Vector3[] startVerticies;
    Vector3[] newVerticies;
    float amplitude = 0.06f;
    bool intro;

    void Start()
    {
        intro = SceneManager.GetActiveScene().name == "intro";
        if (!intro)
        {
            // Only the first tree's mesh is read, so every tree needs the same vertex layout.
            startVerticies = transform.GetChild(0).GetChild(0).GetComponent<MeshFilter>().mesh.vertices;
            newVerticies = new Vector3[startVerticies.Length];
        }
    }

    public void UpdateRenderMode()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // If no fancy material is assigned, the materials are left unchanged.
            if (fancyLeaves != null)
                transform.GetChild(i).GetChild(0).GetComponent<MeshRenderer>().material = !hdMode ? fastLeaves : fancyLeaves;
            if (!hdMode && startVerticies != null)
            {
                // Fast mode puts the original vertices back on each tree (none were kept in the
                // intro, or before Start).
                transform.GetChild(i).GetChild(0).GetComponent<MeshFilter>().mesh.vertices = startVerticies;
            }
        }
    }

    void Update()
    {
        if (hdMode && !intro)
        {
            for (int i = 0; i < newVerticies.Length; i++)
            {
                // Each axis has its own speed (2, 3 and 1 rad per second) and takes its phase from
                // the vertex's own coordinate, so vertices move out of step, each offset staying
                // within ±0.06.
                newVerticies[i] = startVerticies[i] + new Vector3(FastMath.Sin(Time.time * 2 + startVerticies[i].x) * amplitude,
                    FastMath.Sin(Time.time * 3 + startVerticies[i].y) * amplitude,
                    FastMath.Cos(Time.time + startVerticies[i].z) * amplitude);
            }
            Mesh mesh = transform.GetChild(0).GetChild(0).GetComponent<MeshFilter>().mesh;
            mesh.vertices = newVerticies;
            for (int i = 0; i < transform.childCount; i++)
            {
                // The first tree's mesh is given to every child, so the offsets are computed once
                // per frame and all trees wave the same way.
                transform.GetChild(i).GetChild(0).GetComponent<MeshFilter>().mesh = mesh;
            }
        }
    }
}
