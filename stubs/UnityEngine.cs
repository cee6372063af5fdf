// Stand-in for the Unity engine's UnityEngine API, not Unity's code: plain objects, components,
// transforms, time, prefs, sound, ping and WWW, with only the members that the game's scripts call.
// The frame loop and the host's own API are in SceneManager.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Dead(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        internal static GameObject Owner(Object o) => o as GameObject ?? ((Component)o).gameObject;

        /// <summary>
        /// Marks the root of the target's hierarchy; Unity keeps only a root object this way and
        /// warns for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => Owner(target).transform.root.gameObject.keep = true;

        /// <summary>
        /// Takes effect at once. Unity destroys at the end of the frame, so there the object still
        /// answers until then.
        /// </summary>
        public static void Destroy(Object target)
        {
            if (target is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var g = (GameObject)target;
            foreach (var child in g.transform.children.ToArray()) Destroy(child.gameObject);
            g.destroyed = true;
            g.components.ForEach(x => x.destroyed = true);
            SceneManager.objects.Remove(g);
            g.transform.SetParent(null);
        }

        /// <summary>Copies the whole hierarchy and points the references inside it at the copies.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(Owner(original), map);
            foreach (var c in map.Values.OfType<Component>().Where(c => c is not Transform))
                for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var c in map.Values.OfType<Component>()) SceneManager.Awake(c);
            return map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag };
            g.SetActive(source.activeSelf);
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            foreach (var c in source.components.Where(c => c is not Transform))
            {
                // Shallow copy: every field, private ones too, is copied, and arrays and lists are
                // shared with the original. Unity copies only serialized fields and gives the
                // clone its own arrays and lists.
                var n = (Component)c.MemberwiseClone();
                n.gameObject = g;
                if (n is MonoBehaviour m) m.started = false;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var child in source.transform.children) Copy(child.gameObject, map).transform.SetParent(g.transform);
            return g;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            SceneManager.objects.Add(this);
        }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable on the scripts.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            SceneManager.Awake(c);
            return c;
        }

        public static GameObject Find(string name) => SceneManager.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// A tag that was never defined gives null here; Unity throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => SceneManager.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time) => SceneManager.invokes.Add((this, methodName, Time.time + time));

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            SceneManager.StartRoutine(this, routine);
            return new Coroutine();
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Coroutine
    {
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        /// <summary>Keeps the world position and rotation, as Unity does.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var p = position;
                var r = rotation;
                SetParent(value);
                position = p;
                rotation = r;
            }
        }

        public Transform root => parentTransform is null ? this : parentTransform.root;

        internal void SetParent(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        /// <summary>
        /// Direct children only, by exact name; Unity also accepts a path such as "a/b".
        /// </summary>
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 operator *(float d, Vector3 a) => a * d;

        public static float Distance(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>Degrees, applied about z, then x, then y, as in Unity.</summary>
        public static Quaternion Euler(float x, float y, float z) => Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);

        static Quaternion Axis(float degrees, float ax, float ay, float az)
        {
            var half = degrees * MathF.PI / 360f;
            var s = MathF.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2f * Cross(u, v);
            return v + q.w * t + Cross(u, t);
        }

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
    }

    public static class Time
    {
        public static float time, deltaTime, fixedTime;
        public static float timeScale = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size; Unity reports the real screen or window.
        /// </summary>
        public static int width = 1920, height = 1080;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) => min >= max ? min : random.Next(min, max);
    }

    public static class Debug
    {
        /// <summary>Host: every line logged since the last reset.</summary>
        public static readonly List<string> history = new List<string>();

        public static void Log(object message) => Write(message?.ToString() ?? "Null");

        public static void LogError(object message) => Write("Error: " + message);

        static void Write(string line)
        {
            lock (history) history.Add(line);
            Console.WriteLine(line);
        }
    }

    public static class AudioListener
    {
        public static bool pause;
        public static float volume = 1f;
    }

    public class Animation : Behaviour
    {
        /// <summary>Host: the clip last played or faded to.</summary>
        public string clip;

        /// <summary>Host: Time.time when that clip began; asking for the clip that is playing does not restart it.</summary>
        public float started;

        public void Play(string animation) => Begin(animation);

        public void CrossFade(string animation) => Begin(animation);

        void Begin(string animation)
        {
            if (animation == clip) return;
            clip = animation;
            started = Time.time;
        }
    }

    /// <summary>A small sphere for the trigger check after each frame.</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    /// <summary>Moves on a flat ground at y = 0.</summary>
    public class CharacterController : Collider
    {
        public bool isGrounded;

        /// <summary>
        /// No collisions: only the ground at y = 0 stops the motion.
        /// </summary>
        public void Move(Vector3 motion)
        {
            var p = transform.position + motion;
            isGrounded = p.y <= 0;
            if (isGrounded) p.y = 0;
            transform.position = p;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;

        static string FilePath => Application.Setting("STUB_PREFS",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".stub_playerprefs"));

        static Dictionary<string, string> Data => data ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('\t', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static string GetString(string key) => Data.TryGetValue(key, out var v) ? v : "";

        public static void SetString(string key, string value) => Data[key] = value;

        /// <summary>
        /// Prefs reach the file only here; Unity also writes them when the application quits.
        /// </summary>
        public static void Save() => File.WriteAllLines(FilePath, Data.Select(p => p.Key + "\t" + p.Value));

        internal static void Forget() => data = null;
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>Host: set by Quit; the example ends on it.</summary>
        public static bool quit;

        public static int loadedLevel => SceneManager.index;

        public static void LoadLevel(string name) => SceneManager.pending = name;

        public static void LoadLevel(int index) => SceneManager.pending = SceneManager.SceneName(index);

        public static void Quit()
        {
            quit = true;
            Debug.Log("[Application] quit");
        }

        /// <summary>Stand-in for the browser.</summary>
        public static void OpenURL(string url) => Debug.Log("[Browser] open " + url);

        /// <summary>The setting STUB_REACHABILITY, else from the machine's network interfaces.</summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                var set = Setting("STUB_REACHABILITY", null);
                if (set != null) return Enum.Parse<NetworkReachability>(set);
                return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                    && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
        }

        /// <summary>Where Ping and WWW go instead of the address that the code names: STUB_NET_HOST, host[:port].</summary>
        internal static string NetHost => Setting("STUB_NET_HOST", "127.0.0.1");

        /// <summary>The environment variable, or the fallback where it is unset or empty.</summary>
        internal static string Setting(string name, string fallback) =>
            Environment.GetEnvironmentVariable(name) is string s && s != "" ? s : fallback;
    }

    public enum AndroidActivityIndicatorStyle
    {
        DontShow = -1
    }

    /// <summary>Stand-in for the device.</summary>
    public static class Handheld
    {
        static AndroidActivityIndicatorStyle style;

        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle value) => style = value;

        public static void StartActivityIndicator() => Debug.Log("[Device] activity indicator " + style);
    }

    /// <summary>A real ICMP echo to STUB_NET_HOST; done when the reply comes.</summary>
    public class Ping
    {
        volatile bool done;

        public Ping(string address)
        {
            var host = Application.NetHost.Split(':')[0];
            Task.Run(async () =>
            {
                try
                {
                    using var ping = new System.Net.NetworkInformation.Ping();
                    done = (await ping.SendPingAsync(host, 5000)).Status == IPStatus.Success;
                }
                catch (Exception)
                {
                }
            });
        }

        public bool isDone => done;
    }

    /// <summary>A real HTTP GET to STUB_NET_HOST with the path of the given address.</summary>
    public class WWW
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
        volatile bool done;

        public string error;

        public WWW(string url)
        {
            var path = new Uri(url.Contains("://") ? url : "http://" + url).PathAndQuery;
            Task.Run(async () =>
            {
                try
                {
                    using var response = await http.GetAsync("http://" + Application.NetHost + path);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                done = true;
            });
        }

        public bool isDone => done;

        /// <summary>The engine frees the request's native memory here; the stand-in holds none.</summary>
        public void Dispose() { }
    }
}
