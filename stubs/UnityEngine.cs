// Stand-in for Unity's engine (UnityEngine), not Unity itself: the members that src/ calls, and the host's side
// (Engine: the scene and its frame loop) that example/ and the tests drive as Unity's player would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal Object Copy() => (Object)MemberwiseClone();
        /// <summary>
        /// Only GameObjects can be destroyed here, since any other Object fails the cast. Unity
        /// also destroys components and assets.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => Engine.Destroy((GameObject)obj, t);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, position, rotation);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { public bool enabled = true; }
    public class MonoBehaviour : Behaviour { internal bool started; }
    public class Rigidbody : Component { }
    public class ParticleSystem : Component { public float emissionRate; }
    public class AudioClip : Object { }

    /// <summary>A box of this size around the object's position.</summary>
    public class Collider : Component { public Vector3 size = new Vector3(1, 1, 1); }

    /// <summary>The sound device's stand-in: what plays is printed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying;
        public void Play() { isPlaying = true; PlayOneShot(clip); }
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip sound) { if (sound != null) Console.WriteLine("sound: " + sound.name); }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        Vector3 localPosition;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// A plain field: a child keeps its rotation when its parent turns. In Unity a Transform's
        /// world rotation follows its parent's.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;
        public Vector3 position
        {
            // World position is the parent's position plus the local offset. Unity also applies
            // the parent's rotation and scale.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }
        public Transform parent
        {
            get => parentTransform;
            set { var p = position; parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); position = p; }
        }
        public void Rotate(float x, float y, float z) => rotation = rotation * Quaternion.Euler(x, y, z);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this, name = name };
            Engine.objects.Add(this);
        }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only flips the flag here. Unity also sends OnEnable or OnDisable to the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        /// <summary>
        /// The Transform is not in components, so GetComponent&lt;Transform&gt;() gives null here.
        /// Unity returns the object's transform.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this, name = name };
            components.Add(c);
            return c;
        }
        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        /// <summary>Turns from a's direction toward b's by t of the angle between them, its length going from a's to b's.</summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            float la = a.magnitude, lb = b.magnitude;
            if (la == 0 || lb == 0) return a + (b - a) * t;
            Vector3 ua = a * (1 / la), ub = b * (1 / lb);
            float cos = Math.Clamp(ua.x * ub.x + ua.y * ub.y + ua.z * ub.z, -1, 1), angle = MathF.Acos(cos) * t;
            var across = ub - ua * cos;
            var dir = across.magnitude < 1e-6f ? ua : ua * MathF.Cos(angle) + across * (MathF.Sin(angle) / across.magnitude);
            return dir * (la + (lb - la) * t);
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        /// <summary>Degrees about z, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z) => Turn(0, 1, 0, y) * Turn(1, 0, 0, x) * Turn(0, 0, 1, z);
        static Quaternion Turn(float ax, float ay, float az, float degrees)
        {
            float half = degrees * MathF.PI / 360, s = MathF.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(half));
        }
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static class Mathf { public static float Abs(float f) => Math.Abs(f); }

    public static class Time
    {
        public static float deltaTime, time;
    }

    public enum TouchPhase { Began, Ended }
    public struct Touch { public TouchPhase phase; public Vector2 position; }

    /// <summary>What the host sets for the coming frames: touches on the screen and held axes.</summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static int touchCount => touches.Length;
        /// <summary>
        /// An axis with no value gives 0 here. Unity throws for an axis not set up in its input
        /// settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    }

    public static class Application
    {
        public static bool isEditor, quitting;
        public static void LoadLevel(int index) => Engine.Load();
        public static void Quit() => quitting = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>Kept in a file, one key and value a line, written at each change.</summary>
    public static class PlayerPrefs
    {
        static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, string> prefs;
        public static string path { get => file; set { file = value; prefs = null; } }
        static Dictionary<string, string> All => prefs ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();
        static void Set(string key, string value)
        {
            All[key] = value;
            File.WriteAllLines(file, All.Select(p => p.Key + "\t" + p.Value));
        }
        public static bool HasKey(string key) => All.ContainsKey(key);
        public static int GetInt(string key) => int.TryParse(All.GetValueOrDefault(key), out var v) ? v : 0;
        public static float GetFloat(string key) => float.TryParse(All.GetValueOrDefault(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;
        public static string GetString(string key) => All.GetValueOrDefault(key, "");
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value);
    }

    /// <summary>The host's side: the scene that a scene file would fill, and the frame loop over it.</summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        /// <summary>Builds the scene again for LoadLevel.</summary>
        public static Action buildScene;
        static readonly List<(GameObject obj, float at)> doomed = new List<(GameObject, float)>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Load()
        {
            objects.Clear();
            doomed.Clear();
            touching.Clear();
            buildScene();
        }

        /// <summary>Keeps a built object and its children out of the scene, as a prefab.</summary>
        public static GameObject Prefab(GameObject obj)
        {
            objects.Remove(obj);
            foreach (var child in obj.transform.children) Prefab(child.gameObject);
            return obj;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in Behaviours().Where(b => b.started))
                if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");
            Triggers();
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove(d);
                Prefab(d.obj);
            }
        }

        static List<MonoBehaviour> Behaviours() => objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();

        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>OnTriggerEnter on both sides when two boxes start to overlap and one has a Rigidbody.</summary>
        static void Triggers()
        {
            var colliders = objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Collider>()).Where(c => c != null).ToList();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // Any overlapping pair with a Rigidbody on one side gets OnTriggerEnter, with
                    // no OnTriggerStay or OnTriggerExit. Unity also needs one collider marked as a
                    // trigger and sends those other messages.
                    if (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    if (!Overlap(a, b)) touching.Remove((a, b));
                    else if (touching.Add((a, b)))
                    {
                        foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(m, "OnTriggerEnter", b);
                        foreach (var m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(m, "OnTriggerEnter", a);
                    }
                }
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 p = a.transform.position, q = b.transform.position;
            return Math.Abs(p.x - q.x) * 2 < a.size.x + b.size.x && Math.Abs(p.y - q.y) * 2 < a.size.y + b.size.y
                && Math.Abs(p.z - q.z) * 2 < a.size.z + b.size.z;
        }

        internal static void Destroy(GameObject obj, float t) => doomed.Add((obj, Time.time + t));

        /// <summary>Copies the object and its children; references inside the copied tree point into the copy.</summary>
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original, null, map);
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = f.GetValue(c);
                        if (value is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                        else if (value is Object[] array)
                        {
                            var copied = (Object[])array.Clone();
                            for (int i = 0; i < copied.Length; i++)
                                if (copied[i] != null && map.TryGetValue(copied[i], out var e)) copied[i] = e;
                            f.SetValue(c, copied);
                        }
                    }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            foreach (var c in original.components)
            {
                var k = (Component)c.Copy();
                k.gameObject = copy;
                if (k is MonoBehaviour m) m.started = false;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (var child in original.transform.children) Copy(child.gameObject, copy.transform, map);
            return copy;
        }
    }
}
