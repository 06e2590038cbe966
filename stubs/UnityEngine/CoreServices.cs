// Stand-in for Unity's engine services (Time, Debug, Application, Screen, Input, PlayerPrefs,
// Resources, TextAsset, WWW, SceneManager): the clock that EngineHost advances, input that the
// host feeds, prefs kept in a file, the project's Resources folder read from disk, real HTTP.
using System.Collections;
using System.Text.Json;

namespace UnityEngine
{
    public partial class Object
    {
        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            copy.instanceId = ++nextId;
            return copy;
        }
    }

    public static class Time
    {
        static float gameTime, fixedTime, realTime, delta, unscaledDelta, levelLoadTime;
        static bool inFixed;

        public static float time => inFixed ? fixedTime : gameTime;
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float unscaledTime => realTime;
        /// <summary>
        /// This clock moves only by the dt the host passes to BeginFrame, so it follows simulated
        /// frames. Unity's realtimeSinceStartup reads the wall clock instead.
        /// </summary>
        public static float realtimeSinceStartup => realTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static int frameCount { get; private set; }

        internal static void ResetClock()
        {
            gameTime = fixedTime = realTime = delta = unscaledDelta = levelLoadTime = 0;
            inFixed = false; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f;
        }
        internal static void BeginFrame(float dt)
        {
            frameCount++;
            realTime += dt;
            unscaledDelta = dt;
            delta = dt * timeScale;
            gameTime += delta;
        }
        internal static bool NextFixedStep()
        {
            if (fixedTime + fixedDeltaTime > gameTime + 1e-5f) return false;
            fixedTime += fixedDeltaTime;
            inFixed = true;
            return true;
        }
        internal static void EndFixedStep() => inFixed = false;
        internal static void LevelLoaded() => levelLoadTime = gameTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message)
        {
            EngineHost.Errors.Add(message?.ToString());
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        internal static string dataFolder = Path.Combine(Path.GetTempPath(), "bear-game-data");
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// The folder sits under the system temp folder and is created again on every read. Unity
        /// gives a per-platform application data folder.
        /// </summary>
        public static string persistentDataPath { get { Directory.CreateDirectory(dataFolder); return dataFolder; } }
        public static void Quit() => EngineHost.Quit();
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These can be set here and stay at 1920 by 1080 unless the host changes them. Unity's
        /// width and height are read-only and report the real window or screen.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12
    }

    /// <summary>Input as the host sets it: a "down" lasts one frame; axes stay until set again.</summary>
    public static class Input
    {
        static readonly HashSet<string> buttonsDown = new HashSet<string>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool mouseDown;
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static string[] joystickNames = new string[0];

        /// <summary>
        /// This returns the host's value at once with no smoothing, so it matches GetAxisRaw.
        /// Unity's GetAxis eases keyboard and joystick axes toward their target.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Only button 0 can ever report a press here. Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static string[] GetJoystickNames() => joystickNames;
        public static void ResetInputAxes()
        {
            axes.Clear(); buttonsDown.Clear(); keysDown.Clear();
        }

        // ----- the host's side -----
        /// <summary>Presses a button for one frame.</summary>
        public static void PressButton(string name) => buttonsDown.Add(name);
        /// <summary>Presses a key for one frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        /// <summary>Holds an axis at a value until it is set again (0 releases it).</summary>
        public static void SetAxis(string name, float value) => axes[name] = value;
        /// <summary>A one-frame touch at a screen point (the mouse button follows, as on a phone).</summary>
        public static void Tap(Vector2 position)
        {
            touchList = new[] { new Touch { position = position, phase = TouchPhase.Began } };
            mousePosition = position;
            mouseDown = true;
        }

        internal static void EndFrame()
        {
            buttonsDown.Clear(); keysDown.Clear();
            mouseDown = false;
            touchList = new Touch[0];
        }

        internal static void Clear()
        {
            ResetInputAxes(); EndFrame();
            mousePosition = Vector3.zero; acceleration = Vector3.zero; joystickNames = new string[0];
        }
    }

    /// <summary>Kept in a JSON file under Application.persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        internal static void Reload() => values = null;

        /// <summary>
        /// Every set rewrites the whole JSON file at once. Unity keeps prefs in platform storage
        /// and writes them on Save or on quit.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, (double)value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Reads the project's Resources folder copied next to the build: text files as
    /// TextAsset, blank .mat files as Material, a .prefab text file (one child name a line, each
    /// child with an empty mesh) as a GameObject; a missing name gives null. Assets are cached.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object cached) && cached != null) return cached;
            string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            if (file == null) return null;
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            switch (Path.GetExtension(file))
            {
                case ".mat":
                    asset = new Material(Shader.Find("Standard")) { name = name };
                    break;
                case ".prefab":
                    var root = new GameObject(name);
                    EngineHost.Unregister(root);
                    foreach (string line in File.ReadAllLines(file).Where(l => l.Trim() != ""))
                    {
                        var child = new GameObject(line.Trim());
                        EngineHost.Unregister(child);
                        child.transform.SetParent(root.transform, false);
                        child.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = line.Trim() };
                        child.AddComponent<MeshRenderer>();
                    }
                    asset = root;
                    break;
                default:
                    asset = new TextAsset(File.ReadAllText(file)) { name = name };
                    break;
            }
            return loaded[path] = asset;
        }
    }

    /// <summary>A real HTTP GET, done when the reply arrives; a coroutine can yield on it.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        byte[] data;
        string failure;

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage reply = await client.GetAsync(url);
                    data = await reply.Content.ReadAsByteArrayAsync();
                    if (!reply.IsSuccessStatusCode) failure = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                }
                catch (Exception e) { failure = e.Message; }
            });
        }

        public string url { get; }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? failure : null;
        public byte[] bytes => isDone ? data ?? new byte[0] : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public Texture2D texture => new Texture2D(2, 2);
        /// <summary>
        /// This does nothing, so a running request carries on. Unity's Dispose aborts an active
        /// download.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => EngineHost.activeScene;
        public static void LoadScene(string sceneName) => EngineHost.RequestScene(sceneName);
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestScene(sceneBuildIndex);
    }
}

// Stand-in for the UnityEngine.Networking namespace: LoadNews imports it; WWW above does the work.
namespace UnityEngine.Networking { static class NamespaceMarker { } }
