// Stand-in for the Unity engine: only the members the project calls, and a small frame loop
// (Engine) that does Unity's part of starting objects, running invokes, Update and OnGUI.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using Num = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool _destroyed;

        // Like Unity, a destroyed object is false as a bool.
        public static implicit operator bool(Object o) => o != null && !o._destroyed;

        /// <summary>
        /// Unlike Unity, which destroys at the end of the frame and calls OnDestroy, this takes
        /// effect at once: the object is false straight away and only OnDisable runs.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (!o) return;
            if (o is MonoBehaviour mb && mb._awake && mb.enabled) Engine.Call(mb, "OnDisable");
            o._destroyed = true;
            if (o is Component c)
            {
                c.gameObject._components.Remove(c);
                Engine.CancelInvokes(c);
            }
            else if (o is GameObject go)
            {
                go._components.ToList().ForEach(Destroy);
                go.transform._children.ToList().ForEach(child => Destroy(child.gameObject));
                go.transform.parent?._children.Remove(go.transform);
                SceneManager.GetActiveScene()._objects.Remove(go);
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            SceneManager.GetActiveScene()._objects.Add(this);
        }

        /// <summary>
        /// Unity calls Awake and OnEnable inside AddComponent on an active object; here they wait
        /// for the next Engine frame. The name is also copied now, whereas Unity's component name
        /// follows the GameObject's.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this, name = name };
            _components.Add(c);
            return c;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        internal List<Transform> _children = new List<Transform>();
        public Transform parent { get; private set; }
        public Transform root => parent ? parent.root : this;

        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// Unity accepts null to unparent and takes the child out of its old parent. Here null
        /// throws, and an old parent still lists the child.
        /// </summary>
        public void SetParent(Transform p)
        {
            parent = p;
            p._children.Add(this);
        }

        public void SetPositionAndRotation(Vector3 p, Quaternion r)
        {
            position = p;
            rotation = r;
        }

        /// <summary>
        /// Unity's Find also takes paths such as "a/b"; this matches only a direct child's exact
        /// name.
        /// </summary>
        public Transform Find(string n) => _children.FirstOrDefault(c => c.name == n);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled in Unity calls OnEnable or OnDisable; here it is a plain field that
        /// Engine reads each frame.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awake, _started;

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, 0);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);

        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class GUISkin : Object
    {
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

        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        internal Num.Vector3 N => new Num.Vector3(x, y, z);
        internal static Vector3 From(Num.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    // Unity's rotation math is the plain quaternion math of System.Numerics.
    public struct Quaternion
    {
        public float x, y, z, w;

        internal Quaternion(Num.Quaternion q)
        {
            x = q.X;
            y = q.Y;
            z = q.Z;
            w = q.W;
        }

        public static Quaternion identity => new Quaternion(Num.Quaternion.Identity);

        // Unity turns about z, then x, then y: the yaw-pitch-roll order.
        public static Quaternion Euler(Vector3 e) => new Quaternion(Num.Quaternion.CreateFromYawPitchRoll(Rad(e.y), Rad(e.x), Rad(e.z)));

        // Local z points along forward, local y as near to world up as it can.
        public static Quaternion LookRotation(Vector3 forward) =>
            new Quaternion(Num.Quaternion.CreateFromRotationMatrix(Num.Matrix4x4.CreateWorld(Num.Vector3.Zero, -forward.N, Num.Vector3.UnitY)));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(Num.Quaternion.Concatenate(b.N, a.N));

        public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(Num.Vector3.Transform(v.N, q.N));

        internal Num.Quaternion N => new Num.Quaternion(x, y, z, w);

        static float Rad(float deg) => deg * MathF.PI / 180f;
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

        public override string ToString() => $"(x:{x:F1}, y:{y:F1}, width:{width:F1}, height:{height:F1})";
    }

    public static class Random
    {
        static readonly System.Random _rng = new System.Random();

        // Either bound may be the larger one.
        public static float Range(float a, float b) => a + (float)_rng.NextDouble() * (b - a);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only, whereas Unity saves PlayerPrefs to disk; Engine.Reset empties them.
        /// </summary>
        static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => _ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => _ints[key] = value;
        public static void DeleteAll() => _ints.Clear();
    }

    public enum KeyCode { B, R }

    public static class Input
    {
        internal static HashSet<KeyCode> _released = new HashSet<KeyCode>();

        public static bool GetKeyUp(KeyCode key) => _released.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed numbers here; Unity reports the actual window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class GUI
    {
        public static GUISkin skin;
    }

    // Keeps what OnGUI drew in the last frame.
    public static class GUILayout
    {
        public static readonly List<string> Drawn = new List<string>();

        public static void BeginArea(Rect r) => Drawn.Add("Area " + r);
        public static void Label(string text) => Drawn.Add(text);
        public static void Space(float pixels) => Drawn.Add("");
        public static void EndArea() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class PropertyAttribute : Attribute
    {
    }

    public class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute(float height) { }
    }

    // The engine's frame loop, kept small.
    public static class Engine
    {
        public const double Step = 0.02;
        static double _time;

        class Inv { public MonoBehaviour Target; public MethodInfo Method; public double Due, Repeat; }

        static List<Inv> _invokes = new List<Inv>();
        static List<Action> _later = new List<Action>();
        static HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        static string _sceneToLoad;

        // A fresh engine with an empty scene as the active one.
        public static void Reset(string sceneName)
        {
            Replace(sceneName);
            _invokes.Clear();
            _later.Clear();
            _keys.Clear();
            _sceneToLoad = null;
            _time = 0;
            PlayerPrefs.DeleteAll();
        }

        public static void ReleaseKey(KeyCode key) => _keys.Add(key);

        // Runs the action in the next frame, as async operations complete.
        internal static void Later(Action a) => _later.Add(a);

        internal static void LoadScene(string name) => _sceneToLoad = name;

        public static void Run(double seconds)
        {
            for (int i = (int)Math.Round(seconds / Step); i > 0; i--) Frame();
        }

        public static void Frame()
        {
            Input._released = _keys;
            _keys = new HashSet<KeyCode>();
            foreach (MonoBehaviour mb in Behaviours().Where(b => !b._awake))
            {
                mb._awake = true;
                Call(mb, "Awake");
                Call(mb, "OnEnable");
            }
            foreach (MonoBehaviour mb in Behaviours().Where(b => !b._started))
            {
                mb._started = true;
                Call(mb, "Start");
            }

            _time += Step;
            List<Action> later = _later;
            _later = new List<Action>();
            later.ForEach(a => a());
            foreach (Inv inv in _invokes.Where(i => i.Due <= _time + 1e-6).OrderBy(i => i.Due).ToList())
            {
                if (!inv.Target) continue;
                if (inv.Repeat > 0) inv.Due += inv.Repeat;
                else _invokes.Remove(inv);
                inv.Method.Invoke(inv.Target, null);
            }

            foreach (MonoBehaviour mb in Behaviours()) Call(mb, "Update");
            GUILayout.Drawn.Clear();
            // Unity calls OnGUI at least twice a frame, for layout and repaint; here it runs once,
            // after Update.
            foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnGUI");
            Input._released.Clear();

            // Unity loads a scene at the end of the frame.
            if (_sceneToLoad != null) Replace(_sceneToLoad);
            _sceneToLoad = null;
        }

        static void Replace(string sceneName)
        {
            foreach (GameObject go in SceneManager.GetActiveScene()._objects.ToList()) Object.Destroy(go);
            SceneManager._active = new Scene(sceneName);
        }

        static List<MonoBehaviour> Behaviours() => SceneManager.GetActiveScene()._objects
            .SelectMany(go => go._components.OfType<MonoBehaviour>()).Where(mb => mb && mb.enabled).ToList();

        internal static void Call(MonoBehaviour mb, string method)
        {
            if (mb) Method(mb, method)?.Invoke(mb, null);
        }

        static MethodInfo Method(MonoBehaviour mb, string name) =>
            mb.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) =>
            _invokes.Add(new Inv { Target = mb, Method = Method(mb, name), Due = _time + time, Repeat = repeat });

        internal static bool IsInvoking(MonoBehaviour mb, string name) => _invokes.Any(i => i.Target == mb && i.Method.Name == name);

        internal static void CancelInvokes(Component c) => _invokes.RemoveAll(i => i.Target == c);
    }
}

namespace UnityEngine.UI
{
    public class Dropdown : MonoBehaviour
    {
        int _value;

        // Fires when the value changes, as the UI wires it.
        public event Action<int> onValueChanged;

        public int value
        {
            get => _value;
            set
            {
                // Unity's Dropdown also clamps the value to its option range. This one has no
                // options and keeps any int.
                if (_value == value) return;
                _value = value;
                onValueChanged?.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public class Scene
    {
        public string name;
        internal List<GameObject> _objects = new List<GameObject>();

        internal Scene(string name) => this.name = name;

        public GameObject[] GetRootGameObjects() => _objects.Where(go => go.transform.parent == null).ToArray();
    }

    public static class SceneManager
    {
        internal static Scene _active = new Scene("");

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
