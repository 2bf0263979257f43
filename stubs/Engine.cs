// Stand-in for the Unity engine's player loop, for the host (example/ and the tests): not Unity. It
// loads the scene that the host built, runs frames, sends the messages that Unity sends by
// reflection and steps coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppodealAds.Unity.Api;

namespace UnityEngine
{
    public static class Engine
    {
        private const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Action> _nextFrame = new List<Action>();
        private static bool _loaded;
        internal static KeyCode _keyDown;

        /// <summary>The scene's active objects, in the order they were made.</summary>
        public static IEnumerable<GameObject> Objects => _objects.Where(o => !o._asset && o.activeInHierarchy).ToList();

        public static GameObject Find(string name) => Objects.FirstOrDefault(o => o.name == name);

        private static List<MonoBehaviour> Behaviours => Objects.SelectMany(o => o._components.OfType<MonoBehaviour>()).ToList();

        private static List<GameObject> Roots => _objects.Where(o => o.transform.parent == null).ToList();

        /// <summary>Awakes the scene's active objects, then runs each AfterSceneLoad method.</summary>
        public static void Load()
        {
            _loaded = true;
            foreach (var root in Roots) AwakeTree(root);
            var stubs = typeof(Engine).Assembly.GetName().Name;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == stubs)))
                foreach (var method in assembly.GetTypes().SelectMany(t => t.GetMethods(MEMBERS)))
                    if (method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == RuntimeInitializeLoadType.AfterSceneLoad)
                        method.Invoke(null, null);
        }

        /// <summary>One frame: Start where due, Update, then the coroutines.</summary>
        public static void Frame(float seconds)
        {
            // Time moves by the given seconds, not by the wall clock as Unity's
            // realtimeSinceStartup does, so timed waits follow the frames that are run.
            Time.realtimeSinceStartup += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            var due = _nextFrame.ToList();
            _nextFrame.Clear();
            due.ForEach(action => action());
            var behaviours = Behaviours;
            foreach (var behaviour in behaviours.Where(b => !b._started))
            {
                behaviour._started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => !b._destroyed)) Send(behaviour, "Update");
            foreach (var coroutine in _coroutines.ToList())
                if (!coroutine._done && Ready(coroutine._wait)) Step(coroutine);
            _coroutines.RemoveAll(c => c._done);
        }

        public static void PressKey(KeyCode key)
        {
            _keyDown = key;
            Frame(1 / 30f);
            _keyDown = KeyCode.None;
        }

        public static void Pause(bool paused)
        {
            foreach (var behaviour in Behaviours) Send(behaviour, "OnApplicationPause", paused);
        }

        /// <summary>Takes an object tree out of the scene as a prefab, registered with Resources when a path is given.</summary>
        public static void Prefab(GameObject root, string resourcesPath = null)
        {
            root._asset = true;
            foreach (var child in root.transform._children) Prefab(child.gameObject);
            if (resourcesPath != null) Resources._prefabs[resourcesPath] = root;
        }

        public static void Reset()
        {
            foreach (var root in Roots) Destroy(root);
            _objects.Clear();
            _coroutines.Clear();
            _nextFrame.Clear();
            Resources._prefabs.Clear();
            _loaded = false;
            Time.timeScale = 1;
            AudioListener.volume = 1;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            PlayerPrefs.Clear();
            Appodeal._loaded = 0;
            AndroidLocalNotificationCenter.Pending.Clear();
            Store._bought.Clear();
        }

        internal static void NextFrame(Action action) => _nextFrame.Add(action);

        internal static void Register(GameObject gameObject) => _objects.Add(gameObject);

        internal static void Awake(MonoBehaviour behaviour)
        {
            if (!_loaded || behaviour._awoken || behaviour.gameObject._asset || !behaviour.gameObject.activeInHierarchy) return;
            behaviour._awoken = true;
            Send(behaviour, "Awake");
        }

        internal static void AwakeTree(GameObject gameObject)
        {
            foreach (var behaviour in gameObject._components.OfType<MonoBehaviour>().ToList()) Awake(behaviour);
            foreach (var child in gameObject.transform._children.ToList()) AwakeTree(child.gameObject);
        }

        /// <summary>
        /// Destruction happens at once here, whereas Unity delays Object.Destroy until after the
        /// current Update loop.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform._children.ToList()) Destroy(child.gameObject);
                foreach (var component in gameObject._components.Skip(1).ToList()) Destroy(component);
                gameObject.transform.SetParent(null);
                _objects.Remove(gameObject);
                gameObject.transform._destroyed = true;
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour && behaviour._awoken) Send(behaviour, "OnDestroy");
                component.gameObject._components.Remove(component);
                _coroutines.ForEach(c => c._done |= ReferenceEquals(c._owner, component));
            }
            obj._destroyed = true;
        }

        /// <summary>
        /// Clones the original's object tree: a new instance of each component with only its
        /// serialized fields copied, references into the tree pointed at their clones.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var root = original as GameObject ?? (original as Component).gameObject;
            var clones = new Dictionary<Object, Object>();
            var copy = CopyTree(root, clones);
            copy.name = root.name + "(Clone)";
            foreach (var pair in clones.Where(p => p.Key is Component))
                foreach (var field in SerializedFields(pair.Key.GetType()))
                {
                    var value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value is Object o && clones.TryGetValue(o, out var clone) ? clone : value);
                }
            copy.transform.SetParent(parent);
            AwakeTree(copy);
            return (T)clones[original];
        }

        private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> clones)
        {
            var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
            clones[original] = copy;
            clones[original.transform] = copy.transform;
            foreach (var component in original._components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObject = copy;
                copy._components.Add(clone);
                clones[component] = clone;
            }
            foreach (var child in original.transform._children)
                CopyTree(child.gameObject, clones).transform.SetParent(copy.transform);
            return copy;
        }

        /// <summary>The fields that Unity serializes: public or [SerializeField], not static.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != typeof(Object); type = type.BaseType)
                foreach (var field in type.GetFields(MEMBERS & ~BindingFlags.Static))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                        yield return field;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { _owner = owner, _routine = routine };
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(IEnumerator routine) => _coroutines.ForEach(c => c._done |= c._routine == routine);

        // A routine stopped from inside its own step ends when that step returns.
        private static void Step(Coroutine coroutine)
        {
            if (coroutine._routine.MoveNext() && !coroutine._done) coroutine._wait = coroutine._routine.Current;
            else coroutine._done = true;
        }

        /// <summary>
        /// Any other yielded value, null included, resumes on the next frame. In Unity, a
        /// WaitForSeconds, for one, waits out its scaled time instead.
        /// </summary>
        private static bool Ready(object wait) => wait switch
        {
            Coroutine nested => nested._done,
            AsyncOperation operation => operation._task.IsCompleted,
            WaitForSecondsRealtime seconds => Time.realtimeSinceStartup >= seconds._until,
            _ => true
        };

        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, MEMBERS & ~BindingFlags.Static);
                if (method == null) continue;
                try { method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args); }
                catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
                return;
            }
        }
    }
}
