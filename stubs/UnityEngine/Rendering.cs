// Stand-in for Unity's rendering types (UnityEngine): renderers, materials, meshes, textures,
// lights, cameras, particle systems, render and quality settings, gizmos. They keep the values
// scripts set and give them back; nothing is drawn. A renderer that is enabled on an active object
// counts as seen (isVisible). Written from the game's calls, not from Unity's source.
namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new Shader carrying the requested name, whatever that name is; Unity's
        /// Shader.Find returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
    }

    // `material` makes this renderer's own copy of the shared material on first read, as Unity
    // does; assigning `material` installs the given one as this renderer's own (no further copy),
    // assigning `sharedMaterial` puts back a shared one. A clone made by Instantiate copies again.
    public class Renderer : Component
    {
        Material current;
        bool ownsMaterial;

        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
        /// <summary>
        /// Fixed at false in this stub; in Unity a renderer that static batching has combined
        /// reports true.
        /// </summary>
        public bool isPartOfStaticBatch => false;

        public Material sharedMaterial
        {
            get => current;
            set { current = value; ownsMaterial = false; }
        }

        public Material material
        {
            get
            {
                if (!ownsMaterial && current != null)
                {
                    current = new Material(current) { name = current.name + " (Instance)" };
                    ownsMaterial = true;
                }
                return current;
            }
            set { current = value; ownsMaterial = true; }
        }

        internal override void AfterClone() => ownsMaterial = false;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> points = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => points.Count;
            set
            {
                value = Math.Max(0, value);
                if (value < points.Count) points.RemoveRange(value, points.Count - value);
                while (points.Count < value) points.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Count)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            points[index] = position;
        }

        public Vector3 GetPosition(int index) => index >= 0 && index < points.Count ? points[index] : Vector3.zero;

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Count; i++) points[i] = positions[i];
        }

        internal override void AfterClone()
        {
            base.AfterClone();
            points = new List<Vector3>(points);
        }
    }

    // Vertex data is copied in and out, as Unity's arrays are.
    public class Mesh : Object
    {
        Vector3[] vertexData = new Vector3[0];
        Vector2[] uvData = new Vector2[0];

        public Vector3[] vertices
        {
            get => (Vector3[])vertexData.Clone();
            set => vertexData = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        public Vector2[] uv
        {
            get => (Vector2[])uvData.Clone();
            set => uvData = value == null ? new Vector2[0] : (Vector2[])value.Clone();
        }

        internal Mesh Copy() => new Mesh { name = name + " Instance", vertexData = vertexData, uvData = uvData };
    }

    // Like Renderer.material: `mesh` copies the shared mesh once for this filter on first read;
    // an assigned `mesh` is used as is, so several filters can share one animated mesh.
    public class MeshFilter : Component
    {
        Mesh current;
        bool ownsMesh;

        public Mesh sharedMesh
        {
            get => current;
            set { current = value; ownsMesh = false; }
        }

        public Mesh mesh
        {
            get
            {
                if (!ownsMesh && current != null)
                {
                    current = current.Copy();
                    ownsMesh = true;
                }
                return current;
            }
            set { current = value; ownsMesh = true; }
        }

        internal override void AfterClone() => ownsMesh = false;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object { }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public Rendering.LightShadowResolution shadowResolution { get; set; } = Rendering.LightShadowResolution.FromQualitySettings;
    }

    public class Projector : Behaviour { }

    public class Terrain : Behaviour
    {
        public bool drawTreesAndFoliage { get; set; } = true;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f);
        public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f);
        public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f);
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f);
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Material skybox { get; set; }
    }

    public static class QualitySettings
    {
        public static float shadowDistance { get; set; } = 150f;
        public static int shadowCascades { get; set; } = 4;
    }

    // Play and Stop only record whether the system runs; the emission rate is kept on the system.
    public class ParticleSystem : Component
    {
        float emissionRate = 10f;

        /// <summary>
        /// Starts false and changes only through Play and Stop; in Unity a system with playOnAwake
        /// set, which is its default, is already playing once it wakes.
        /// </summary>
        public bool isPlaying { get; private set; }
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime
            {
                get => new MinMaxCurve(system.emissionRate);
                set => system.emissionRate = value.constant;
            }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    // Editor drawing: the calls do nothing but keep the current colour and matrix.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum LightShadowResolution { FromQualitySettings = -1, Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
}
