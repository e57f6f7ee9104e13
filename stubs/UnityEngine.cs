// Stand-in for the Unity engine (UnityEngine): a plain object tree, the messages and frame loop
// that Unity runs, and the few engine services that the scripts call. It draws and plays nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Only a null check here; Unity's operator also gives false for an object that has been
        /// destroyed.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool self = true;
        public bool isStatic;
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, while Unity gives a plain Transform to
            // objects outside a UI.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value) return;
            self = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(r.type.IsInstanceOfType)) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m) Engine.Add(m);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localEulerAngles, localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
        }

        public Vector3 position
        {
            // Adds only the parent's position and ignores the parent's rotation and scale, which
            // Unity applies to world position.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);
        /// <summary>
        /// Matches direct children by exact name only; Unity's Transform.Find also takes
        /// slash-separated paths.
        /// </summary>
        public Transform Find(string n) => children.Find(c => c.name == n);
    }

    public class RectTransform : Transform { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    /// <summary>
    /// The part of Unity's player that the host drives: messages by name, the frame loop, Invoke.
    /// </summary>
    public static class Engine
    {
        class Call { public MonoBehaviour target; public string method; public double at; public float rate; }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        static readonly List<Call> invokes = new List<Call>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static double now;

        /// <summary>Destroys the behaviours of the scene before, and drops its timers and tweens.</summary>
        public static void NewScene()
        {
            foreach (var m in behaviours)
                if (m.awoken) Send(m, "OnDestroy");
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            now = Time.time = 0;
            DG.Tweening.DOTween.KillAll();
        }

        /// <summary>One frame: Start, Update, coroutines, due Invokes, tweens, LateUpdate.</summary>
        public static void Step(float deltaTime)
        {
            now += deltaTime;
            Time.time = (float)now;
            Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
            var running = coroutines.ToArray();
            foreach (var m in behaviours.ToArray())
            {
                if (m.started || !Live(m)) continue;
                m.started = true;
                // Only a Start that returns an IEnumerator runs as a coroutine here, and each
                // yield waits one frame whatever it yields; Unity honours yield instructions such
                // as WaitForSeconds.
                if (Send(m, "Start") is IEnumerator co && co.MoveNext()) coroutines.Add(co);
            }
            foreach (var m in behaviours.ToArray())
                if (Live(m)) Send(m, "Update");
            foreach (var co in running)
                if (!co.MoveNext()) coroutines.Remove(co);
            foreach (var c in invokes.ToArray())
            {
                if (!invokes.Contains(c) || c.at > now + 1e-4) continue;
                if (c.rate > 0) c.at += c.rate; else invokes.Remove(c);
                Send(c.target, c.method);
            }
            DG.Tweening.DOTween.Update(deltaTime);
            foreach (var m in behaviours.ToArray())
                if (Live(m)) Send(m, "LateUpdate");
        }

        static bool Live(MonoBehaviour m) => m.awoken && m.enabled && m.gameObject.activeInHierarchy;

        internal static void Add(MonoBehaviour m)
        {
            behaviours.Add(m);
            Wake(m);
        }

        /// <summary>Awake and OnEnable for what became active, OnDisable for what did not stay so.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (var m in go.GetComponents<MonoBehaviour>()) Wake(m);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Refresh(child.gameObject);
        }

        static void Wake(MonoBehaviour m)
        {
            bool active = m.gameObject.activeInHierarchy;
            if (active && !m.awoken)
            {
                m.awoken = true;
                Send(m, "Awake");
            }
            bool on = active && m.enabled;
            if (on == m.live) return;
            m.live = on;
            Send(m, on ? "OnEnable" : "OnDisable");
        }

        internal static void AddInvoke(MonoBehaviour m, string method, float time, float rate) =>
            invokes.Add(new Call { target = m, method = method, at = now + time, rate = rate });

        internal static void CancelInvoke(MonoBehaviour m, string method) =>
            invokes.RemoveAll(c => c.target == m && (method == null || c.method == method));

        /// <summary>Calls a parameterless method by name, private ones and those of base classes included.</summary>
        internal static object Send(object target, string method)
        {
            var key = (target.GetType(), method);
            if (!methods.TryGetValue(key, out var info))
            {
                for (var t = key.Item1; info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = info;
            }
            return info?.Invoke(target, null);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// A zero vector gives NaN components here; Unity returns the zero vector for one too short
        /// to normalize.
        /// </summary>
        public Vector3 normalized => this * (1 / magnitude);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Angle(Vector3 from, Vector3 to)
        {
            float cos = (from.x * to.x + from.y * to.y + from.z * to.z) / (from.magnitude * to.magnitude);
            // Unity returns 0 when either vector is near zero; here the division by a zero
            // magnitude makes NaN.
            return (float)(Math.Acos(Math.Clamp(cos, -1, 1)) * 180 / Math.PI);
        }

        /// <summary>A critically damped spring toward target; maxSpeed is not applied.</summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            float omega = 2 / smoothTime, k = omega * deltaTime;
            float decay = 1 / (1 + k + 0.48f * k * k + 0.235f * k * k * k);
            Vector3 change = current - target, temp = (currentVelocity + change * omega) * deltaTime;
            currentVelocity = (currentVelocity - temp * omega) * decay;
            return target + (change + temp) * decay;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Input
    {
        /// <summary>Set by the host from its pointer commands.</summary>
        public static Vector3 mousePosition;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed value, where Unity reports the real screen height.
        /// </summary>
        public static int height = 1920;
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer, whatever the host runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>Saved as key=value lines in a file beside the program, read on first use.</summary>
    public static class PlayerPrefs
    {
        static string path = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
        static Dictionary<string, string> data;

        /// <summary>Setting it starts over from that file, as a new launch does.</summary>
        public static string file
        {
            get => path;
            set { path = value; data = null; }
        }

        static Dictionary<string, string> Data => data ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value.ToString();
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Data[key] = value;
        public static void Save() => File.WriteAllLines(path, Data.Select(p => p.Key + "=" + p.Value));
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>Text assets from the Resources folder beside the program, found by path without extension.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            var found = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            // Any type other than TextAsset gives null, and a folder that does not exist throws
            // from Directory.GetFiles, where Unity's Resources.Load returns null for an asset it
            // cannot find.
            return found == null ? null : new TextAsset { text = File.ReadAllText(found) } as T;
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }

    /// <summary>Keeps whether it plays; no sound is made.</summary>
    public class AudioSource : Behaviour
    {
        bool playing;
        public float pitch = 1;
        public bool isPlaying => playing && enabled;
        public void Play() => playing = true;
        /// <summary>
        /// The delay is ignored and it plays at once; isPlaying then stays true until Stop or
        /// Pause, since no clip ever ends here.
        /// </summary>
        public void PlayDelayed(float delay) => playing = true;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
        /// <summary>100 screen pixels to a world unit.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position * 0.01f;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
