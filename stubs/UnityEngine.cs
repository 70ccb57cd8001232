// Stand-in for the Unity engine (UnityEngine), not the real one: the members that the game's scripts call, and the
// host's part (Engine) that loads objects into the scene and runs its frames. It draws nothing and plays no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);

        public static float Distance(Vector2 a, Vector2 b) => new Vector3(a.x - b.x, a.y - b.y).magnitude;
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 zero => default;
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// A zero vector gives NaN components here, where Unity returns Vector3.zero.
        /// </summary>
        public Vector3 normalized => this * (1 / magnitude);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    // A rotation is kept as its Euler angles (0 to 360), which is all that a 2D game turns by.
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity => default;
        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)) };
        /// <summary>
        /// Turning by axis times angle is right only for a unit axis along x, y or z, whereas Unity
        /// takes any axis.
        /// </summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis) => Euler(axis * angle);
        public static bool operator ==(Quaternion a, Quaternion b) => (a.eulerAngles - b.eulerAngles).magnitude < 1e-3f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
        static float Wrap(float angle) => (angle % 360 + 360) % 360;
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color red => new Color { r = 1, a = 1 };
    }

    public static class Mathf
    {
        public const float Rad2Deg = 57.29578f;
        public const float Infinity = float.PositiveInfinity;

        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    }

    public static class Random
    {
        static System.Random random = new();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Time
    {
        public static float deltaTime, time, fixedDeltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class Input
    {
        public static bool GetKeyDown(string name) => Engine.keys.Contains(name);
    }

    public class Object
    {
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            // MemberwiseClone is shallow, so arrays and other non-Object fields stay shared with
            // the original, unlike Unity's copies. References into the copied tree are then moved
            // to the copies.
            var copy = original.Copy(copies);
            foreach (var c in copies.Values.OfType<Component>())
                foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.GetValue(c) is Object o && copies.ContainsKey(o))
                        f.SetValue(c, copies[o]);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Load(copy);
            return copy;
        }

        /// <summary>
        /// Destruction here happens at once and sends no OnDestroy, unlike Unity, which waits for
        /// the end of the frame and calls OnDestroy.
        /// </summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if (t > 0)
            {
                Engine.At(t, () => Destroy(obj));
                return;
            }
            if (obj is Component component)
                component.gameObject.components.Remove(component);
            if (obj is GameObject gameObject)
                foreach (var g in gameObject.Tree().ToArray())
                {
                    g.components.ForEach(c => c.destroyed = true);
                    g.destroyed = true;
                    Engine.scene.Remove(g);
                }
            obj.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Component => Engine.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new();

        public GameObject() => AddComponent<Transform>();

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component) where T : Component => (component = GetComponent<T>()) != null;

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        internal GameObject Copy(Dictionary<Object, Object> copies)
        {
            var copy = (GameObject)MemberwiseClone();
            copy.components = new List<Component>();
            copies[this] = copy;
            components.ForEach(c => copies[c] = c.Clone(copy));
            copy.transform.children = new();
            foreach (var child in transform.children)
                child.gameObject.Copy(copies).transform.parent = copy.transform;
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal Component Clone(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            owner.components.Add(copy);
            return copy;
        }
    }

    // Children follow their parent's position.
    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion rotation;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            // The local position is kept, so the object jumps with its new parent, whereas Unity's
            // parent setter keeps the world position.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Only the parent's position is added; Unity also applies the parent's rotation and
            // scale.
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal void Call(string method, params object[] args) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);

        /// <summary>
        /// The first step runs at once, and each yield must be a WaitForSeconds, whereas Unity also
        /// accepts null and other yield instructions.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (this != null && routine.MoveNext())
                Engine.At(((WaitForSeconds)routine.Current).seconds, () => StartCoroutine(routine));
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.At(time, () =>
        {
            if (this != null)
            {
                Call(methodName);
                InvokeRepeating(methodName, repeatRate, repeatRate);
            }
        });
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Rigidbody2D : Component
    {
        public Vector3 velocity;
    }

    // A collider is a box of its size around its object's position.
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(Vector3 point, Vector2 other) => Math.Abs(point.x - transform.position.x) * 2 <= size.x + other.x && Math.Abs(point.y - transform.position.y) * 2 <= size.y + other.y;
    }

    public class CapsuleCollider2D : Collider2D { }

    // The sound device's stand-in: it plays nothing.
    public class AudioSource : Behaviour
    {
        public void Play() { }
    }

    // The host's part, which Unity does itself: the scene, the frame loop, the keys and the pointer.
    public static class Engine
    {
        internal static List<GameObject> scene = new();
        internal static HashSet<string> keys = new();
        static List<(float at, Action act)> timers = new();
        static HashSet<Collider2D> under = new();
        static HashSet<(Collider2D, Collider2D)> touching = new();
        public static Vector3 pointer;

        public static void NewScene()
        {
            scene.ToList().ForEach(g => Object.Destroy(g));
            timers.Clear();
            DG.Tweening.Tween.playing.Clear();
            Time.time = 0;
            pointer = Vector3.one * Mathf.Infinity; // off the screen
        }

        // An object and its children enter the scene.
        public static void Load(GameObject root)
        {
            var tree = root.Tree().ToArray();
            scene.AddRange(tree);
            // Awake runs on inactive objects too, whereas Unity waits until they are activated.
            foreach (var b in tree.SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray())
                b.Call("Awake");
        }

        // The key counts as pressed in the next frame.
        public static void Press(string key) => keys.Add(key);

        internal static void At(float delay, Action act) => timers.Add((Time.time + delay, act));

        public static void Run(float seconds)
        {
            for (var i = Math.Round(seconds / Time.fixedDeltaTime); i > 0; i--)
                Frame();
        }

        static void Frame()
        {
            // Every frame lasts exactly fixedDeltaTime, 0.02 s, and runs physics once, whereas
            // Unity's frame time varies.
            Time.deltaTime = Time.fixedDeltaTime;
            Time.time += Time.deltaTime;
            var parts = Object.FindObjectsOfType<Component>();
            // Bodies move by their velocity alone, with none of the gravity that Unity's default
            // gravity scale would add.
            foreach (var body in parts.OfType<Rigidbody2D>())
                body.transform.position += body.velocity * Time.deltaTime;

            var colliders = parts.OfType<Collider2D>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (var i = 0; i < colliders.Length; i++)
                for (var j = i + 1; j < colliders.Length; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // Every overlapping pair of enabled colliders gets OnTriggerEnter2D once per
                    // start of contact, with no Rigidbody2D or trigger flag needed as Unity
                    // requires.
                    if (a.Overlaps(b.transform.position, b.size) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        Send(a, "OnTriggerEnter2D", b);
                        Send(b, "OnTriggerEnter2D", a);
                    }
                }
            touching = now;
            var over = colliders.Where(c => c.Overlaps(pointer, default)).ToHashSet();
            foreach (var c in over.Except(under))
                Send(c, "OnMouseEnter");
            under = over;

            var behaviours = parts.OfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
            foreach (var b in behaviours.Where(b => b != null && !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (var b in behaviours.Where(b => b != null))
                b.Call("Update");

            var due = timers.Where(t => t.at <= Time.time).ToArray();
            timers.RemoveAll(t => t.at <= Time.time);
            foreach (var t in due)
                t.act();
            DG.Tweening.Tween.Update(Time.deltaTime);
            keys.Clear();
        }

        static void Send(Component to, string message, params object[] args)
        {
            foreach (var b in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (b != null)
                    b.Call(message, args);
        }
    }
}
