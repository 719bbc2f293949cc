// Stand-in for the Unity engine: the scene and the player loop. Messages are found by name as Unity
// does (private too, with or without their parameter); Start runs once before an object's first
// Update; Destroy takes effect at the end of the frame; Invoke and WaitForSeconds count scaled time.
// An exception in a message is logged and the frame goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        internal class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
            internal int frame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static double time;
        internal static int frameCount;
        internal static string sceneName = "";

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static object CallMethod(MonoBehaviour mb, string name, object arg, bool required)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                if (required) throw new MissingMethodException(mb.GetType().Name, name);
                return null;
            }
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                if (required) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                Host.Report(e.InnerException);
                return null;
            }
        }

        internal static void Send(MonoBehaviour mb, string message, object arg = null)
        {
            CallMethod(mb, message, arg, false);
        }

        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) Send(mb, message, arg);
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabledState && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            if (!go.inScene || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (was != now) Propagate(go.transform, now, true);
        }

        static void Propagate(Transform t, bool nowActive, bool isRoot)
        {
            GameObject go = t.gameObject;
            if (!isRoot && !go.active) return;
            foreach (Component c in go.components.ToList())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowActive)
                {
                    if (!mb.awoken) Awaken(mb);
                    else if (mb.enabledState) Send(mb, "OnEnable");
                }
                else if (mb.awoken)
                {
                    if (mb.enabledState) Send(mb, "OnDisable");
                    foreach (Coroutine co in coroutines.Where(co => co.owner == mb)) co.done = true;
                }
            }
            foreach (Transform child in t.children.ToList()) Propagate(child, nowActive, false);
        }

        internal static void ScheduleDestroy(Object obj)
        {
            // Other Objects, such as clips or sprites, are left alone; Unity's Destroy also
            // destroys such objects created at run time.
            if (!(obj is GameObject) && !(obj is Component)) return;
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                List<Object> batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    if (obj is GameObject go) DestroyNow(go);
                    else DestroyNow((Component)obj);
                }
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            List<GameObject> tree = go.transform.Subtree().ToList();
            foreach (GameObject o in tree)
            {
                bool active = o.activeInHierarchy;
                foreach (MonoBehaviour mb in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!mb.awoken || mb.destroyed) continue;
                    if (active && mb.enabledState) Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                }
            }
            if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
            foreach (GameObject o in tree)
            {
                o.destroyed = true;
                foreach (Component c in o.components) c.destroyed = true;
                objects.Remove(o);
            }
        }

        static void DestroyNow(Component c)
        {
            if (c.destroyed || c is Transform) return;
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (mb.enabledState && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        internal static List<Object> FindObjectsOfType(Type type)
        {
            return objects.Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => o.components).Where(c => !c.destroyed && type.IsInstanceOfType(c))
                .Cast<Object>().ToList();
        }

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            return objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().Where(c => !c.destroyed);
        }

        // Instantiate: copies the object with its children and components, serialized field values
        // copied and references inside the copied hierarchy pointed at the copies.
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("Instantiate was given no object");
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            if (position.HasValue) clone.transform.localPosition = position.Value;
            if (rotation.HasValue) clone.transform.localRotation = rotation.Value;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component c) || c is Transform) continue;
                foreach (FieldInfo f in Serialization.Fields(c.GetType()))
                    f.SetValue(pair.Value, CloneValue(f.GetValue(c), map));
            }
            foreach (GameObject go in clone.transform.Subtree().ToList())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToList()) Awaken(c);
            return original is Component ? map[original] : clone;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            go.active = src.active;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            if (parent != null)
            {
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            foreach (Component c in src.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CloneValue(item, map));
                return copy;
            }
            if (type.IsClass && type != typeof(string) && type.IsSerializable)
            {
                object copy = Activator.CreateInstance(type, true);
                foreach (FieldInfo f in Serialization.Fields(type)) f.SetValue(copy, CloneValue(f.GetValue(value), map));
                return copy;
            }
            return value;
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(o => !o.destroyed).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabledState && mb.gameObject.activeInHierarchy;
        }

        internal static void Step(float deltaTime)
        {
            frameCount++;
            // Not capped; Unity limits deltaTime by Time.maximumDeltaTime.
            Time.deltaTime = deltaTime * Time.timeScale;
            time += Time.deltaTime;
            Input.BeginFrame();
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started || !Runs(mb)) continue;
                mb.started = true;
                Send(mb, "Start");
            }
            // Physics and its messages run once per frame with the frame's delta, before Update,
            // and no FixedUpdate is sent; Unity steps physics on a fixed timestep, zero or more
            // times per frame, calling FixedUpdate each time.
            Physics2D.Step(Time.deltaTime);
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && Runs(mb)) Send(mb, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && Runs(mb)) Send(mb, "LateUpdate");
            FlushDestroys();
            Input.EndFrame();
        }

        static void RunInvokes()
        {
            List<Invocation> due = invokes.Where(i => i.frame < frameCount && i.due <= time + 1e-9).OrderBy(i => i.due).ToList();
            foreach (Invocation i in due)
            {
                invokes.Remove(i);
                if (!i.owner.destroyed) CallMethod(i.owner, i.method, null, false);
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (co.frame < frameCount && time + 1e-9 >= co.resumeAt) Resume(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void Resume(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Host.Report(e);
                return;
            }
            co.frame = frameCount;
            // Only WaitForSeconds delays; any other yielded value, including a nested IEnumerator,
            // a Coroutine or WaitForEndOfFrame, resumes on the next frame, where Unity would wait
            // for that routine or for the frame's end.
            co.resumeAt = co.routine.Current is WaitForSeconds wait ? time + wait.seconds : time;
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.awoken && mb.gameObject.activeInHierarchy) Send(mb, message, arg);
        }

        // Loading a scene: every object not kept by DontDestroyOnLoad goes, and the name becomes
        // the active scene.
        internal static void LoadScene(string name)
        {
            foreach (GameObject go in objects.Where(o => o.transform.parentTransform == null && !o.keepOnLoad).ToList())
                DestroyNow(go);
            sceneName = name;
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            pendingDestroy.Clear();
            invokes.Clear();
            coroutines.Clear();
            Physics2D.Reset();
            time = 0;
            frameCount = 0;
            sceneName = "";
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
        }
    }

    /// <summary>
    /// The host's side: what Unity's player does around the scripts. The example and the tests
    /// drive the game only through this class.
    /// </summary>
    public static class Host
    {
        public static readonly List<string> Logs = new List<string>();
        public static readonly List<AudioClip> PlayedClips = new List<AudioClip>();
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> AnalyticsEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

        internal static void Report(Exception e)
        {
            Logs.Add("Exception: " + e);
            Console.Error.WriteLine(e);
        }

        /// <summary>Clears the world, time, input, scene and records between runs.</summary>
        public static void Reset()
        {
            World.Reset();
            Input.Reset();
            UnityEngine.SceneManagement.SceneManager.ClearHandlers();
            Screen.width = 1920;
            Screen.height = 1080;
            Logs.Clear();
            PlayedClips.Clear();
            AnalyticsEvents.Clear();
        }

        public static void Step(float deltaTime = 1f / 60f)
        {
            World.Step(deltaTime);
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = (int)Math.Round(seconds / deltaTime);
            for (int i = 0; i < frames; i++) World.Step(deltaTime);
        }

        public static void SendApplicationPause(bool paused) { World.Broadcast("OnApplicationPause", paused); }
        public static void SendApplicationFocus(bool focused) { World.Broadcast("OnApplicationFocus", focused); }

        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
        public static void SetTouchCount(int count) { Input.touchCount = count; }
        public static void SetMouseButton(int button, bool down) { Input.SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetPersistentDataPath(string path) { Application.persistentDataPath = path; }
    }
}
