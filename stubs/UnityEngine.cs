// Stand-in for the Unity engine (UnityEngine): not Unity, only the members that the game's scripts
// call, doing what they rely on. The host drives it through UnityEngine.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent);
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null || a._destroyed) && (b is null || b._destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _asset;

        public GameObject(string name)
        {
            this.name = name;
            _components.Add(new Transform { gameObject = this });
            Engine.Register(this);
        }

        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform => (Transform)_components[0];

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.Awake(behaviour);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            return _components.OfType<T>().Concat(transform._children.Select(c => c.gameObject.GetComponentInChildren<T>(includeInactive)))
                .FirstOrDefault(c => c != null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();

        public Transform parent { get; private set; }

        /// <summary>
        /// worldPositionStays is ignored, since transforms here hold no position; only the parent
        /// link and the two children lists change.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            this.parent?._children.Remove(this);
            this.parent = parent;
            parent?._children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool _awoken, _started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(routine);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object; Unity's CreateInstance also runs its Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal object _wait;
        internal bool _done;
    }

    public class AsyncOperation
    {
        internal readonly Task _task;
        internal AsyncOperation(Task task) { _task = task; }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class AudioSource : Component
    {
        public bool mute;
        /// <summary>
        /// Logs the clip, muted or not, instead of playing it as Unity does.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Debug.Log("AudioSource " + name + " plays " + clip.name + (mute ? " (muted)" : ""));
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
        public RuntimeInitializeLoadType loadType { get; }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // The host says when the internet is not reachable.
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Logs the URL instead of opening it as Unity does; the tests look for this line in the
        /// captured output.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine._keyDown == key;
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>Kept in a file of key=value lines, so that a choice survives a restart.</summary>
    public static class PlayerPrefs
    {
        private const string PATH = "PlayerPrefs.txt";
        private static Dictionary<string, int> _prefs;

        private static Dictionary<string, int> Prefs => _prefs ??= File.Exists(PATH)
            ? File.ReadAllLines(PATH).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var value) ? value : defaultValue;
        /// <summary>
        /// Each SetInt or DeleteKey rewrites the whole file at once, whereas Unity writes its prefs
        /// on quit or on PlayerPrefs.Save.
        /// </summary>
        public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }
        public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }

        private static void Save() => File.WriteAllLines(PATH, Prefs.Select(p => p.Key + "=" + p.Value));
        internal static void Clear() { _prefs = null; File.Delete(PATH); }
    }

    /// <summary>
    /// Prefabs that the host registers by path, and ScriptableObject assets kept as JSON files of
    /// their serialized fields ("script" names the type) in the Resources folder beside the program.
    /// A TextAsset field names a .txt file there by its Resources path.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object =>
            _prefabs.TryGetValue(path, out var prefab) ? prefab as T ?? prefab.GetComponent<T>() : null;

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories).Select(FromJson).OfType<T>().ToArray();
        }

        private static Object FromJson(string file)
        {
            using var json = JsonDocument.Parse(File.ReadAllText(file));
            var typeName = json.RootElement.GetProperty("script").GetString();
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null);
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileNameWithoutExtension(file);
            foreach (var field in Engine.SerializedFields(type))
                if (json.RootElement.TryGetProperty(field.Name, out var value))
                    field.SetValue(asset, field.FieldType == typeof(TextAsset)
                        ? new TextAsset(File.ReadAllText(Path.Combine(Root, value.GetString() + ".txt")))
                        : value.Deserialize(field.FieldType));
            return asset;
        }
    }
}
