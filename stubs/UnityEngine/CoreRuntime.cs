// Stand-in for Unity's player loop and its driving surface: EngineHost is what the Unity player
// itself would be (scene registry and loading, frames, lifecycle messages, coroutines, Invoke,
// deferred Destroy, Instantiate). Only the host (the example and the tests) calls its public part.
using System.Collections;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        class InvokeEntry { public MonoBehaviour owner; public string method; public float time, repeat; public int frame; }
        class PendingDestroy { public Object target; public float time; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static string pendingScene;
        static bool building;
        internal static Scene activeScene;

        /// <summary>Seconds of real time one Step advances.</summary>
        public static float frameDelta = 1f / 60f;
        /// <summary>Errors and exceptions logged while scripts ran.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>Set by Application.Quit: the host's loop ends.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>Where Application.persistentDataPath points (PlayerPrefs and saves).</summary>
        public static string PersistentDataPath
        {
            get => Application.dataFolder;
            set { Application.dataFolder = value; PlayerPrefs.Reload(); }
        }

        public static void RegisterScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);

        /// <summary>Loads a scene at once, as the player does with the first scene.</summary>
        public static void LoadFirstScene(string name)
        {
            pendingScene = name;
            DoSceneLoad();
        }

        /// <summary>Runs frames of frameDelta real seconds each.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Runs frames until the given real seconds have passed.</summary>
        public static void Wait(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / frameDelta - 1e-4f));
            Step(frames);
        }

        /// <summary>Sends a message by name to every script on the object, as the engine's physics
        /// and animation events do (disabled scripts included).</summary>
        public static void Message(GameObject target, string message, object arg = null)
        {
            foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>()) Send(b, message, arg);
        }

        /// <summary>The UI click of a pointer on this object (the EventSystem's part).</summary>
        public static void Click(GameObject target) => UnityEngine.EventSystems.EventSystem.Click(target);
        /// <summary>A pointer pressed, released or dragged on this object (touch buttons, joystick).</summary>
        public static void PointerDown(GameObject target, Vector2 position) => UnityEngine.EventSystems.EventSystem.PointerDown(target, position);
        public static void PointerUp(GameObject target, Vector2 position) => UnityEngine.EventSystems.EventSystem.PointerUp(target, position);
        public static void Drag(GameObject target, Vector2 position, Vector2 delta) => UnityEngine.EventSystems.EventSystem.Drag(target, position, delta);

        /// <summary>Empties the world as a restart of the player would: every object, routine,
        /// timer, input and service record; time starts at 0; prefs are read again from disk.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear(); scenes.Clear();
            Errors.Clear(); pendingScene = null; QuitRequested = false; activeScene = default; frameDelta = 1f / 60f;
            Time.ResetClock();
            Input.Clear();
            Physics.ResetState();
            PlayerPrefs.Reload();
            Social.Reset();
            ChannelSdkStandIn.ChannelSdkRecord.Reset();
            UnityEngine.Advertisements.UnityAdsRecord.Reset();
            UnityEngine.Purchasing.StandInStore.Reset();
            Application.OpenedUrls.Clear();
            Application.targetFrameRate = -1;
            AudioListener.volume = 1f;
        }

        // ----- internals used by the object model -----

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(o => !o.destroyed).ToList();

        internal static void Register(GameObject go) => objects.Add(go);
        internal static void Unregister(GameObject go) => objects.Remove(go);

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (c.GetType().Assembly != typeof(EngineHost).Assembly) SerializedDefaults(mb);
                behaviours.Add(mb);
                if (!building && c.gameObject.activeInHierarchy) Awaken(mb);
            }
        }

        internal static void Activated(GameObject go)
        {
            if (building || go.destroyed) return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (!mb.awoken) Awaken(mb);
                else if (mb.enabled) Send(mb, "OnEnable");
            }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                StopRoutines(mb, c => true);
            }
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            mb.gameObject.awakened = true;
            Send(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        /// <summary>Unity deserializes a scene's null strings, arrays and lists as empty ones.</summary>
        static void SerializedDefaults(MonoBehaviour mb)
        {
            foreach (FieldInfo f in SerializedFields(mb.GetType()))
            {
                if (f.GetValue(mb) != null) continue;
                // Only strings, one-dimensional arrays and List<T> fields are filled in. A null
                // field of a [Serializable] class type stays null in this stub, whereas Unity's
                // deserialization creates an instance for it.
                if (f.FieldType == typeof(string)) f.SetValue(mb, "");
                else if (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1) f.SetValue(mb, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(mb, Activator.CreateInstance(f.FieldType));
            }
        }

        /// <summary>
        /// Only public, writable, non-delegate fields count as serialized here, so a private field
        /// marked [SerializeField] gets no empty default and is not copied by Instantiate, and a
        /// public field marked [NonSerialized] is treated as serialized. Unity does the opposite in
        /// both cases.
        /// </summary>
        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && (argCount < 0 || m.GetParameters().Length == argCount)) { found = m; break; }
                if (found != null) break;
            }
            return methodCache[key] = found;
        }

        /// <summary>Calls a message by name, public or private, with or without its parameter.</summary>
        internal static void Send(MonoBehaviour mb, string message, object arg = null)
        {
            if (mb.destroyed) return;
            MethodInfo m = FindMethod(mb.GetType(), message, 1);
            object[] args = new[] { arg };
            if (m == null || (arg == null && message.StartsWith("On") && FindMethod(mb.GetType(), message, 0) != null))
            {
                m = FindMethod(mb.GetType(), message, 0);
                args = null;
            }
            if (m == null) return;
            try
            {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator routine) StartRoutine(mb, routine, null);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
        }

        internal static void LogException(Exception e)
        {
            string text = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
            Errors.Add(text);
            Console.WriteLine(text);
        }

        // ----- coroutines -----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = methodName, root = routine };
            c.stack.Push(routine);
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in routines.Where(r => r.owner == (object)owner && match(r)).ToList()) { c.done = true; routines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            c.waitingOn = null; c.resumeTime = 0; c.endOfFrame = false;
            c.resumeFrame = Time.frameCount + 1;
            while (c.stack.Count > 0 && !c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case null: return;
                    case WaitForSeconds w: c.resumeTime = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: c.endOfFrame = true; return;
                    case Coroutine other: if (!other.done) { c.waitingOn = other; return; } continue;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    default: return;
                }
            }
            Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
        }

        static void ResumeRoutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in routines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { Finish(c); continue; }
                if (ready(c)) Advance(c);
            }
        }

        static bool ReadyAfterUpdate(Coroutine c)
        {
            if (c.endOfFrame) return false;
            if (c.waitingOn != null) return c.waitingOn.done;
            return Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime;
        }

        // ----- Invoke -----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat, frame = Time.frameCount });

        internal static void CancelInvokes(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.ToList())
            {
                if (!invokes.Contains(i)) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.frame >= Time.frameCount || Time.time < i.time) continue;
                if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called."); continue; }
                try
                {
                    object result = m.Invoke(i.owner, null);
                    if (result is IEnumerator routine) StartRoutine(i.owner, routine, null);
                }
                catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            }
        }

        // ----- Destroy -----

        internal static void ScheduleDestroy(Object target, float t) => destroys.Add(new PendingDestroy { target = target, time = Time.time + t });

        static void RunDestroys()
        {
            foreach (PendingDestroy d in destroys.ToList())
            {
                if (Time.time < d.time) continue;
                destroys.Remove(d);
                if (!d.target.destroyed) DestroyNow(d.target);
            }
        }

        internal static void DestroyNow(Object target)
        {
            switch (target)
            {
                case GameObject go:
                    var all = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
                    foreach (GameObject g in all)
                        foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
                            if (mb.awoken && mb.enabled && g.activeInHierarchy) Send(mb, "OnDisable");
                    foreach (GameObject g in all)
                        foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
                            if (mb.awoken) Send(mb, "OnDestroy");
                    go.transform.parentTransform?.children.Remove(go.transform);
                    go.transform.parentTransform = null;
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.components) c.destroyed = true;
                        g.destroyed = true;
                        objects.Remove(g);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c is MonoBehaviour m && m.awoken)
                    {
                        if (m.enabled && m.gameObject.activeInHierarchy) Send(m, "OnDisable");
                        Send(m, "OnDestroy");
                    }
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    target.destroyed = true;
                    break;
            }
        }

        // ----- Instantiate -----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            GameObject root = CloneTree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Value is Component c && !(c is Transform)) RemapFields(c, map);
            root.name = source.name + "(Clone)";
            if (parent != null)
            {
                root.transform.SetParent(parent, false);
                if (worldPositionStays && position == null)
                {
                    root.transform.position = source.transform.position;
                    root.transform.rotation = source.transform.rotation;
                }
            }
            else
            {
                root.transform.localPos = source.transform.position;
                root.transform.localRot = source.transform.rotation;
                root.transform.localScl = source.transform.lossyScale;
            }
            if (position != null) root.transform.position = position.Value;
            if (rotation != null) root.transform.rotation = rotation.Value;
            building = wasBuilding;
            if (!building)
                foreach (Transform t in root.transform.SelfAndDescendants())
                    if (t.gameObject.activeInHierarchy) Activated(t.gameObject);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelfFlag = source.activeSelfFlag;
            map[source] = go;
            Transform st = source.transform;
            if (st is RectTransform sr)
            {
                RectTransform r = go.transform.ReplaceWithRect();
                r.sizeDelta = sr.sizeDelta;
            }
            go.transform.localPos = st.localPos; go.transform.localRot = st.localRot; go.transform.localScl = st.localScl;
            map[st] = go.transform;
            foreach (Component c in source.components.ToList())
            {
                if (c is Transform || c.destroyed) continue;
                Component copy;
                if (c.GetType().Assembly == typeof(EngineHost).Assembly)
                {
                    copy = (Component)c.ShallowCopy();
                    if (copy is MonoBehaviour m) { m.awoken = m.started = false; }
                    copy.AfterClone();
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    // Field values are copied by reference. RemapFields later gives array and
                    // List<T> fields fresh copies, but the clone still shares instances of
                    // [Serializable] classes and other reference types with the original. Unity's
                    // Instantiate gives the clone its own copy of such serialized data.
                    foreach (FieldInfo f in SerializedFields(c.GetType())) f.SetValue(copy, f.GetValue(c));
                    ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
                }
                go.AttachComponent(copy);
                if (copy is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = copy;
            }
            foreach (Transform child in st.children.ToList())
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value is Object o && !(o is null) && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (value is Array a && f.FieldType.IsArray)
                    {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) copy.SetValue(me, i);
                        f.SetValue(c, copy);
                    }
                    else if (value is IList list && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object me) ? me : e);
                        f.SetValue(c, copy);
                    }
                }
        }

        // ----- scenes -----

        internal static void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = name;
        }

        internal static void RequestScene(int index)
        {
            foreach (var s in scenes)
                if (s.Value.index == index) { pendingScene = s.Key; return; }
            Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
        }

        static void DoSceneLoad()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(name, out var scene)) throw new ArgumentException("Scene '" + name + "' is not registered");
            foreach (GameObject go in objects.Where(o => o.transform.parentTransform == null && !o.keptOnLoad && !o.destroyed).ToList())
                DestroyNow(go);
            destroys.RemoveAll(d => d.target.destroyed);
            activeScene = new Scene(name, scene.index);
            Time.LevelLoaded();
            int first = objects.Count;
            building = true;
            try { scene.build(); }
            finally { building = false; }
            foreach (GameObject go in objects.Skip(first).ToList())
                if (!go.destroyed && go.activeInHierarchy) Activated(go);
            // What the new scene's Awake destroyed (a singleton's later copy) goes before any Start.
            RunDestroys();
        }

        // ----- the frame -----

        static void Frame()
        {
            Time.BeginFrame(frameDelta);
            UnityEngine.Advertisements.Advertisement.DeliverResults();
            RunStarts();
            while (Time.NextFixedStep())
            {
                foreach (MonoBehaviour mb in Running()) Send(mb, "FixedUpdate");
                Physics.Step();
                Time.EndFixedStep();
            }
            RunStarts();
            foreach (MonoBehaviour mb in Running()) Send(mb, "Update");
            RunInvokes();
            ResumeRoutines(ReadyAfterUpdate);
            foreach (MonoBehaviour mb in Running()) Send(mb, "LateUpdate");
            foreach (Renderer r in Object.FindObjectsOfType<Renderer>())
                if (r.isVisible) Message(r.gameObject, "OnWillRenderObject");
            ResumeRoutines(c => c.endOfFrame);
            RunDestroys();
            if (pendingScene != null) DoSceneLoad();
            Input.EndFrame();
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed && mb.started && mb.enabled && mb.gameObject.activeInHierarchy) yield return mb;
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.destroyed || mb.started || !mb.awoken || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.started = true;
                Send(mb, "Start");
            }
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.Where(b => !b.destroyed).ToList()) Send(mb, "OnApplicationQuit");
            QuitRequested = true;
        }
    }
}
