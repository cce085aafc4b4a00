// Stand-in for the Unity engine (UnityEngine and UnityEngine.SceneManagement), which can't be had
// here: objects, components and a frame loop of simulated time that the host (example/) advances,
// with only the members the game's scripts and the host call. Effects a player would see or hear
// are written to the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the stand-in: it restarts the app and advances frames of 1/60 second.
    /// Each frame loads a requested scene, then runs Start for behaviours not yet started (in the
    /// order they were created), Update, due coroutines, tweens and callbacks the SDKs deferred.
    /// </summary>
    public static class Engine
    {
        const float FrameTime = 1f / 60f;
        static float time;
        static int frame;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static List<Action> later = new List<Action>();
        internal static string sceneToLoad;

        /// <summary>
        /// A fresh start of the app: every object goes, kept ones too, and the SDKs forget their
        /// state.
        /// </summary>
        public static void Restart()
        {
            foreach (GameObject go in objects.ToArray())
                Object.Destroy(go);
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            later.Clear();
            DG.Tweening.Tween.all.Clear();
            sceneToLoad = null;
            Advertisements.Advertisement.initialized = false;
            GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - FrameTime / 2; t += FrameTime)
                Frame();
        }

        public static void Frame()
        {
            time += FrameTime;
            frame++;
            Input.NextFrame();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                SceneManagement.SceneManager.Build(name);
            }
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (!b.started && b != null && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    b.start?.Invoke();
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b != null && b.gameObject.activeInHierarchy)
                    b.update?.Invoke();
            foreach (Routine r in routines.ToArray())
                if (r.frame < frame && time >= r.resumeAt - 1e-4f && !r.Step())
                    routines.Remove(r);
            DG.Tweening.Tween.Step(FrameTime);
            List<Action> due = later;
            later = new List<Action>();
            foreach (Action a in due)
                a();
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(o => o.destroyed);
        }

        /// <summary>Runs an SDK's callback on the next frame, as a real one comes later.</summary>
        internal static void Later(Action a) => later.Add(a);

        internal static void Register(MonoBehaviour b)
        {
            behaviours.Add(b);
            b.start = Message(b, "Start");
            b.update = Message(b, "Update");
            // Awake runs as soon as the component is added, even on an inactive GameObject; Unity
            // waits until the object is first active.
            Message(b, "Awake")?.Invoke();
        }

        static Action Message(MonoBehaviour b, string name)
        {
            MethodInfo m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), b, m);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            if (r.Step())
                routines.Add(r);
        }

        class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator body;
            internal float resumeAt;
            internal int frame;

            internal bool Step()
            {
                // A coroutine stops here only when its owner is destroyed, whereas Unity also
                // stops it when the owner's GameObject is deactivated.
                if (owner == null || !body.MoveNext())
                    return false;
                frame = Engine.frame;
                resumeAt = time + (body.Current is WaitForSeconds w ? w.seconds : 0);
                return true;
            }
        }
    }

    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original, null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent);
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
                copy.Attach(c.Clone());
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>At once, unlike Unity's end of frame; a GameObject takes its children along.</summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                go.components.ForEach(c => c.destroyed = true);
                foreach (Transform child in go.transform.children.ToArray())
                    Destroy(child.gameObject);
                go.transform.SetParent(null);
            }
        }

        /// <summary>
        /// Only a GameObject is accepted here, and a component throws an InvalidCastException;
        /// Unity also accepts a component and keeps its GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.objects
            .Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        static bool Gone(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : (object)a == b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.objects.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>Awake runs at once.</summary>
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
                Engine.Register(b);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Searches the object and its children whether or not they are active, whereas Unity by
        /// default looks only at active GameObjects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                if (found == null)
                    found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal Action start, update;

        /// <summary>Runs to the first yield at once.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>Positions are kept per object: a parent's move doesn't carry its children.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 position { get; set; }
        public Vector3 eulerAngles { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        /// <summary>
        /// t is not clamped here, unlike Unity's Vector3.Lerp, which clamps it to 0..1; a t above 1
        /// goes past b.
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
    }

    /// <summary>Orthographic, with the screen centre at the world origin.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// The first active camera is returned whatever its tag, whereas Unity's Camera.main looks
        /// for a camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();
        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);

        public Vector3 WorldToScreenPoint(Vector3 p) =>
            new Vector3(p.x / UnitsPerPixel + Screen.width / 2f, p.y / UnitsPerPixel + Screen.height / 2f, p.z);
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }

        /// <summary>
        /// The fullscreen argument is ignored here, whereas Unity applies it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>The host sets the pointer; each edge of button 0 is seen for one frame.</summary>
    public static class Input
    {
        static bool held, wasHeld, down, up;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static void SetPointer(Vector3 position, bool pressed)
        {
            mousePosition = position;
            held = pressed;
        }

        internal static void NextFrame()
        {
            down = held && !wasHeld;
            up = wasHeld && !held;
            wasHeld = held;
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Logs the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("open URL " + url);
    }

    /// <summary>
    /// Ints kept in the file that PLAYERPREFS_FILE names (by default
    /// ~/.local/share/NumberPuzzle/PlayerPrefs.txt), read at first use and written on Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string loadedPath;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NumberPuzzle", "PlayerPrefs.txt");

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null || loadedPath != FilePath)
                {
                    loadedPath = FilePath;
                    values = !File.Exists(loadedPath) ? new Dictionary<string, int>() : File.ReadAllLines(loadedPath)
                        .Select(l => l.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1]));
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static int GetInt(string key) => Values.TryGetValue(key, out int value) ? value : 0;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) => rng.Next(min, max);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Sprite : Object
    {
        public Rect rect { get; set; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public int sortingOrder { get; set; }
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];
        public int numCapVertices { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public int sortingOrder { get; set; }

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Logs the clip's name instead of playing it.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Debug.Log("sound " + clip.name);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The argument is ignored, whereas Unity adds the required component when the script is
        /// added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>The host names what builds each scene, as Unity's scene files do.</summary>
        public static void RegisterScene(string sceneName, Action build) => builders[sceneName] = build;

        /// <summary>Takes effect at the next frame.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;

        internal static void Build(string sceneName)
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go.kept && go.transform.parent == null)
                    Object.Destroy(go);
            // An unregistered name throws a KeyNotFoundException here, whereas Unity logs an error
            // that the scene couldn't be loaded.
            builders[sceneName]();
        }
    }
}
