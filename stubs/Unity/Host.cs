// Stand-in for Unity's engine loop (not Unity's code): simulated 0.02 s frames run by the host, scenes, prefabs, messages, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 0.02f;
        public static Vector3 mousePosition;
        public static bool QuitRequested;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> AnalyticsEvents = new List<string>();

        internal static int frames, building, templating;
        static bool paused;
        internal static string activeScene = "", pendingScene;
        internal static TouchPhase? touch;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), (MethodInfo, bool)> methods = new Dictionary<(Type, string), (MethodInfo, bool)>();
        static readonly Dictionary<Type, MethodInfo[]> updaters = new Dictionary<Type, MethodInfo[]>();

        internal static double Now => frames * 0.02;
        public static IEnumerable<GameObject> Objects => objects.ToArray();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabs[path] = build;
        public static void Key(KeyCode key) => keys.Add(key);
        public static void Touch(bool down) => touch = down ? TouchPhase.Began : TouchPhase.Ended;

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent is null)
                {
                    Kill(go);
                }
            }
            paused = false;
            pendingScene = null;
            activeScene = "";
            pendingDestroy.Clear();
            coroutines.Clear();
            unstarted.Clear();
            touch = null;
            keys.Clear();
            mousePosition = Vector3.zero;
            OpenedUrls.Clear();
            QuitRequested = false;
            AnalyticsEvents.Clear();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Random.Reseed();
            RemoteSettings.Clear();
            AdColony.Ads.Clear();
            Advertisements.Advertisement.Ready = false;
            PlayerPrefs.Forget();
            Physics2D.Clear();
        }

        public static GameObject Template(Func<GameObject> build)
        {
            templating++;
            try
            {
                return build();
            }
            finally
            {
                templating--;
            }
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / 0.02 - 1e-4); n > 0; n--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frames++;
            if (paused)
            {
                return;
            }
            if (pendingScene != null)
            {
                LoadScene();
            }
            RemoteSettings.RaisePending();
            List<MonoBehaviour> later = new List<MonoBehaviour>();
            while (unstarted.Count > 0)
            {
                MonoBehaviour[] batch = unstarted.ToArray();
                unstarted.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    if (!b.destroyed && b.enabled && b.go.activeInHierarchy)
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
                    else if (!b.destroyed)
                    {
                        later.Add(b);
                    }
                }
            }
            unstarted.AddRange(later);
            List<MonoBehaviour> all = Live();
            Each(all, 0);
            Physics2D.Step(objects);
            Each(all, 1);
            RunCoroutines();
            Each(all, 2);
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    Kill(o);
                }
            }
            touch = touch == TouchPhase.Began ? TouchPhase.Stationary : touch == TouchPhase.Ended ? null : touch;
            keys.Clear();
        }

        public static void Focus(bool focus)
        {
            paused = !focus; // an app out of focus on a phone is paused: time passes, nothing runs
            // Only OnApplicationFocus is sent here; Unity on a phone also sends
            // OnApplicationPause, which no behaviour receives from this loop.
            foreach (MonoBehaviour b in Live())
            {
                if (b.awoken && b.enabled && b.go.activeInHierarchy)
                {
                    Send(b, "OnApplicationFocus", focus);
                }
            }
        }

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> all = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b)
                    {
                        all.Add(b);
                    }
                }
            }
            return all;
        }

        static void Each(List<MonoBehaviour> all, int which)
        {
            foreach (MonoBehaviour b in all)
            {
                Type type = b.GetType();
                if (!updaters.TryGetValue(type, out MethodInfo[] m))
                {
                    updaters[type] = m = new[] { "FixedUpdate", "Update", "LateUpdate" }.Select(u => Find(type, u).Item1).ToArray();
                }
                if (m[which] != null && b.started && b.enabled && !b.destroyed && b.go.activeInHierarchy)
                {
                    Call(b, m[which], null);
                }
            }
        }

        static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent is null && !go.kept)
                {
                    Kill(go);
                }
            }
            activeScene = name;
            // By this point an unregistered name has already cleared the old scene's root objects
            // and replaced activeScene. Unity instead logs an error and leaves the current scene
            // loaded.
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' is not registered");
                return;
            }
            int mark = Object.lastId;
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            WakeNew(objects.Where(o => o.id > mark).ToArray());
        }

        internal static GameObject Prefab(string path)
        {
            if (!built.TryGetValue(path, out GameObject go) && prefabs.TryGetValue(path, out Func<GameObject> build))
            {
                built[path] = go = Template(build);
            }
            return go;
        }

        internal static void Register(GameObject go)
        {
            if (templating > 0)
            {
                go.template = true;
            }
            else
            {
                objects.Add(go);
            }
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.go.activeInHierarchy;

        static void Enable(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                unstarted.Add(b);
                Send(b, "Awake");
            }
            if (b.enabled && Live(b))
            {
                Send(b, "OnEnable");
            }
        }

        static void WakeNew(IEnumerable<GameObject> made)
        {
            foreach (GameObject go in made)
            {
                foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                {
                    if (!b.awoken && Live(b))
                    {
                        Enable(b);
                    }
                }
            }
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b && !c.go.template && building == 0 && c.go.activeInHierarchy)
            {
                Enable(b);
            }
        }

        internal static void Toggled(Behaviour c)
        {
            if (c is MonoBehaviour b && b.awoken && Live(b))
            {
                Send(b, b.enabled ? "OnEnable" : "OnDisable");
            }
        }

        internal static void Activated(GameObject go, bool was)
        {
            if (was != go.activeInHierarchy && !go.template && building == 0)
            {
                Broadcast(go, !was, true);
            }
        }

        static void Broadcast(GameObject go, bool on, bool root)
        {
            if (!root && !go.active || go.destroyed)
            {
                return;
            }
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (on && Live(b))
                {
                    Enable(b);
                }
                else if (!on && b.awoken && b.enabled && !b.destroyed)
                {
                    Send(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Broadcast(child.go, on, false);
            }
        }

        internal static void Destroy(Object o)
        {
            if (!Object.Dead(o))
            {
                pendingDestroy.Add(o);
            }
        }

        internal static void Kill(Object o)
        {
            // Destroying a Transform is ignored silently here, whereas Unity logs an error and
            // asks for the GameObject to be destroyed instead.
            if (Object.Dead(o) || o.dying || o is Transform)
            {
                return;
            }
            if (o is GameObject go)
            {
                KillTree(go);
                go.transform.parentT?.children.Remove(go.transform);
            }
            else
            {
                Component c = (Component)o;
                c.dying = true;
                if (c is MonoBehaviour b)
                {
                    Ending(b);
                }
                c.destroyed = true;
                c.go?.components.Remove(c);
            }
        }

        static void Ending(MonoBehaviour b)
        {
            if (b.awoken && !b.go.template)
            {
                if (b.enabled && b.go.activeInHierarchy)
                {
                    Send(b, "OnDisable");
                }
                Send(b, "OnDestroy");
            }
        }

        static void KillTree(GameObject go)
        {
            if (go.dying)
            {
                return;
            }
            go.dying = true;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    Ending(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                KillTree(child.go);
            }
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            objects.Remove(go);
        }

        internal static T Clone<T>(T original, Vector3? position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (Object.Dead(source))
            {
                throw new ArgumentException("Instantiate: the object to clone is null or not a GameObject/Component");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = new List<GameObject>();
            building++;
            try
            {
                GameObject root = CloneTree(source, null, map, made);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                {
                    if (pair.Key is Component from && from is not Transform)
                    {
                        CopyFields(from, pair.Value, typeof(Object), map);
                    }
                }
                if (position.HasValue)
                {
                    root.transform.localPosition = position.Value;
                    root.transform.localRotation = rotation;
                }
            }
            finally
            {
                building--;
            }
            if (building == 0)
            {
                WakeNew(made);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            made.Add(go);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            go.transform.parentT = parent;
            parent?.children.Add(go.transform);
            foreach (Component c in source.components)
            {
                if (c is not Transform)
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.go = go;
                    go.components.Add(copy);
                    map[c] = copy;
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy).enabled = b.enabled;
                    }
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.go, go.transform, map, made);
            }
            return go;
        }

        static void CopyFields(object from, object to, Type stop, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != stop && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serialized(f.FieldType))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }

        static bool Serialized(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsArray && Serialized(t.GetElementType())
                || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0])
                || t.IsClass && t.IsSerializable && t.Namespace?.StartsWith("System") != true && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string:
                case ValueType:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out Object clone) ? clone : o;
                case Array a:
                    Array array = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(Remap(a.GetValue(i), map), i);
                    }
                    return array;
                case IList list:
                    IList copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        copy.Add(Remap(item, map));
                    }
                    return copy;
                default:
                    object plain = Activator.CreateInstance(value.GetType(), true);
                    CopyFields(value, plain, typeof(object), map);
                    return plain;
            }
        }

        internal static void Send(MonoBehaviour b, string message, object arg = null)
        {
            (MethodInfo method, bool takesArg) = Find(b.GetType(), message);
            if (method != null)
            {
                Call(b, method, takesArg ? new[] { arg } : null);
            }
        }

        static (MethodInfo, bool) Find(Type type, string message)
        {
            if (!methods.TryGetValue((type, message), out (MethodInfo, bool) found))
            {
                MethodInfo m = null;
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= 1);
                }
                methods[(type, message)] = found = (m, m != null && m.GetParameters().Length == 1);
            }
            return found;
        }

        static void Call(MonoBehaviour b, MethodInfo method, object[] args)
        {
            try
            {
                if (method.Invoke(b, args) is IEnumerator routine)
                {
                    StartCoroutine(b, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.go is null || !owner.go.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.frame = frames;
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
                Debug.LogException(e);
                co.done = true;
                return;
            }
            co.wait = co.routine.Current is IEnumerator nested ? StartCoroutine(co.owner, nested) : co.routine.Current;
            if (co.wait is WaitForSeconds w)
            {
                co.until = Now + w.seconds - 1e-6;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.frame == frames)
                {
                    continue;
                }
                // Deactivation is only noticed here, so an object switched off and back on between
                // two checks keeps its coroutines, whereas Unity stops them the moment it is
                // deactivated.
                if (co.owner == null || !co.owner.go.activeInHierarchy)
                {
                    co.done = true;
                }
                else if (!(co.wait is WaitForSeconds && Now < co.until || co.wait is Coroutine c && !c.done))
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame is exactly 0.02 s here, while Unity's deltaTime follows the real frame time.
        /// </summary>
        public static float deltaTime => Host.FrameTime;
        public static float time => (float)Host.Now;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
    }
}
