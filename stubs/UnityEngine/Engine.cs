// Stand-in for the engine's player loop: frames, messages, coroutines, time, logging and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AddressableAssets;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in only: the host drives the engine through this class.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool loading;
        internal static bool assetMode;
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<(Object target, float time)> Destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        private static float _fixedRemain;

        /// <summary>
        /// Stand-in only: builds an asset (a prefab outside every scene) with the given builder.
        /// </summary>
        public static T Asset<T>(Func<T> build)
        {
            var previous = assetMode;
            assetMode = true;
            try
            {
                return build();
            }
            finally
            {
                assetMode = previous;
            }
        }

        /// <summary>
        /// Stand-in only: runs one frame with the given keys and gamepad controls held.
        /// </summary>
        public static void Step(params string[] held)
        {
            Input.NextFrame(held);
            // Each frame here lasts exactly 1/targetFrameRate seconds, or 1/60 s when no rate is
            // set, times timeScale. Unity instead measures the real time that passed. At a rate of
            // 30 and a timeScale of 0.5, every frame adds 1/60 s to Time.time.
            var frame = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60;
            Time.frameCount++;
            Time.deltaTime = frame * Time.timeScale;
            Time.timeDouble += Time.deltaTime;
            Addressables.CompleteOperations();

            foreach (var behaviour in Behaviours(null, false).Where(b => b.awoken && !b.started).ToList())
            {
                if (behaviour.destroyed || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy) continue;
                behaviour.started = true;
                if (Invoke(behaviour, "Start") is IEnumerator routine && behaviour is MonoBehaviour mono)
                    StartCoroutine(mono, routine);
            }

            _fixedRemain += Time.deltaTime;
            while (Time.timeScale > 0 && _fixedRemain >= Time.fixedDeltaTime - 1e-5f)
            {
                _fixedRemain -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics.Step();
            }

            Time.deltaTime = frame * Time.timeScale;
            Send("Update");
            foreach (var coroutine in Coroutines.ToList()) Resume(coroutine);
            Coroutines.RemoveAll(c => c.done);
            Send("LateUpdate");

            foreach (var due in Destroys.Where(d => d.time <= Time.time + 1e-5f).ToList())
            {
                Destroys.Remove(due);
                DestroyNow(due.target);
            }

            if (pendingScene != null) Load();
        }

        /// <summary>
        /// Stand-in only: empties the world and restarts time, so each test starts clean.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in objects) go.destroyed = true;
            objects.Clear();
            Coroutines.Clear();
            Destroys.Clear();
            Scenes.Clear();
            pendingScene = null;
            Time.timeDouble = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            _fixedRemain = 0;
            Input.NextFrame();
            Addressables.Clear();
            DG.Tweening.DOTween.Clear();
        }

        /// <summary>
        /// Stand-in only: sends OnApplicationQuit, as the engine does when the program ends.
        /// </summary>
        public static void Quit() => Send("OnApplicationQuit");

        internal static IEnumerable<Component> Live() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components)
                .Where(c => !c.destroyed && (!(c is Behaviour b) || b.enabled));

        internal static IEnumerable<Behaviour> Behaviours(GameObject root, bool activeOnly)
        {
            var scope = root == null ? objects.ToList() : Hierarchy(root).ToList();
            return scope.Where(o => !activeOnly || o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>());
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject root) =>
            new[] { root }.Concat(root.transform.children.SelectMany(c => Hierarchy(c.gameObject)));

        private static void Send(string message)
        {
            foreach (var behaviour in Behaviours(null, true).ToList())
            {
                if (behaviour.started && behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                    Invoke(behaviour, message);
            }
        }

        internal static object Invoke(Component target, string message, object argument = null)
        {
            var method = Find(target.GetType(), message);
            if (method == null) return null;
            try
            {
                var parameters = method.GetParameters().Length == 1 ? new[] { argument } : null;
                return method.Invoke(target, parameters);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo Find(Type type, string message)
        {
            if (Methods.TryGetValue((type, message), out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(flags).FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
            }

            return Methods[(type, message)] = found;
        }

        internal static void Awake(Component component)
        {
            if (component.awoken) return;
            component.awoken = true;
            Invoke(component, "Awake");
            if (component is Behaviour behaviour && behaviour.enabled && !component.destroyed) Invoke(component, "OnEnable");
        }

        internal static void Activate(GameObject root)
        {
            if (loading || !root.activeInHierarchy) return;
            foreach (var go in Hierarchy(root).Where(o => o.activeInHierarchy).ToList())
            {
                foreach (var component in go.components.ToList())
                {
                    if (!component.awoken) Awake(component);
                    else if (component is Behaviour behaviour && behaviour.enabled) Invoke(component, "OnEnable");
                }
            }
        }

        internal static void Deactivate(List<Behaviour> wereActive)
        {
            foreach (var behaviour in wereActive)
            {
                StopCoroutines(behaviour);
                if (behaviour.awoken && behaviour.enabled) Invoke(behaviour, "OnDisable");
            }
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name;
                return copy;
            }

            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var previous = assetMode;
            assetMode = false;
            var root = CopyTree(source, map);
            assetMode = previous;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform))) CopyFields(pair.Key, pair.Value, map);

            root.transform.Attach(parent);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            Activate(root);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            // Clones keep the source's name here, for GameObjects and, at the ScriptableObject
            // branch above, for assets alike. Unity's Instantiate adds "(Clone)" to the name of
            // the object it returns.
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActiveSilently(source.activeSelf);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }

            foreach (var child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.Attach(copy.transform);
            }

            return copy;
        }

        /// <summary>
        /// Copies what the engine would serialize: public fields, and the stand-in's own component
        /// state. References into the copied hierarchy are pointed at the copy.
        /// </summary>
        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour behaviour) ((Behaviour)to).enabledField = behaviour.enabledField;
            var own = typeof(Object).Assembly;
            for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(ScriptableObject); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Non-public fields of project classes are skipped even when marked
                    // SerializeField, and fields of classes in this stub's own assembly are copied
                    // whatever their access. Unity's Instantiate copies SerializeField private
                    // fields.
                    if (!(field.IsPublic || type.Assembly == own) || field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                    // Instances of plain classes, and their lists, are remapped only one level
                    // deep, so the copy shares nested objects with the original. Unity's
                    // serializer copies serializable class fields by value.
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                    return copy;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(Remap(item, map));
                    return newList;
                default:
                    return value;
            }
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target is null) return;
            Destroys.Add((target, Time.time + Math.Max(0, delay)));
        }

        private static void DestroyNow(Object target)
        {
            if (target is null || target.destroyed) return;
            switch (target)
            {
                case GameObject go:
                    foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                    var active = go.activeInHierarchy;
                    go.destroyed = true;
                    foreach (var component in go.components.ToList()) DestroyComponent(component, active);
                    objects.Remove(go);
                    go.transform.Attach(null);
                    break;
                case Component component:
                    DestroyComponent(component, component.gameObject.activeInHierarchy);
                    component.gameObject.components.Remove(component);
                    break;
                default:
                    target.destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component component, bool active)
        {
            if (component.awoken)
            {
                if (active && component is Behaviour behaviour && behaviour.enabled) Invoke(component, "OnDisable");
                Invoke(component, "OnDestroy");
            }

            StopCoroutines(component);
            component.destroyed = true;
        }

        private static void Load()
        {
            var name = pendingScene;
            pendingScene = null;
            if (!Scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }

            foreach (var go in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) DestroyNow(go);
            var first = objects.Count;
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }

            // Awake runs in script execution order, then in creation order.
            foreach (var component in objects.Skip(first).SelectMany(o => o.components).OrderBy(ExecutionOrder).ToList())
            {
                if (component.gameObject.activeInHierarchy) Awake(component);
            }
        }

        private static int ExecutionOrder(Component component) =>
            component.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }

            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (var coroutine in Coroutines.Where(c => c.owner == (object)owner)) coroutine.done = true;
        }

        private static void Resume(Coroutine coroutine)
        {
            if (coroutine.done || coroutine.frame == Time.frameCount) return;
            if (coroutine.waitFor != null && !coroutine.waitFor.done) return;
            if (Time.time + 1e-5f < coroutine.resumeAt) return;
            Advance(coroutine);
        }

        private static void Advance(Coroutine coroutine)
        {
            coroutine.frame = Time.frameCount;
            coroutine.waitFor = null;
            coroutine.resumeAt = 0;
            while (!coroutine.done)
            {
                var top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.done = true;
                    return;
                }

                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0) coroutine.done = true;
                    continue;
                }

                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        coroutine.resumeAt = Time.time + wait.seconds;
                        return;
                    case Coroutine other:
                        coroutine.waitFor = other;
                        return;
                    case IEnumerator nested:
                        coroutine.stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
        internal int frame;
        internal float resumeAt;
        internal Coroutine waitFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        internal static double timeDouble;
        private static float _timeScale = 1;

        public static float time => (float)timeDouble;
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Defaults to 1/60 s here, where Unity's default fixed timestep is 0.02 s. The fixed-step
        /// loop in Step therefore runs once per default frame.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 1f / 60;
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = Math.Max(0, value);
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static int targetFrameRate { get; set; } = -1;

        public static event LogCallback logMessageReceived;

        internal static void Log(string message, string stackTrace, LogType type)
        {
            Console.Error.WriteLine(type == LogType.Log ? message : $"{type}: {message}");
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message?.ToString(), "", LogType.Log);

        public static void LogError(object message) => Application.Log(message?.ToString(), "", LogType.Error);

        public static void LogException(Exception exception) =>
            Application.Log($"{exception.GetType().Name}: {exception.Message}", exception.StackTrace, LogType.Exception);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Stand-in only: what the scene file would hold, built from the project's classes.
        /// </summary>
        public static void AddScene(string sceneName, System.Action build) => Engine.Scenes[sceneName] = build;

        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

        /// <summary>
        /// Returns an empty Scene value in this stub, where Unity returns the scene that is loaded
        /// and active.
        /// </summary>
        public static Scene GetActiveScene() => default;

        /// <summary>
        /// One scene is loaded at a time, so a root object moved to it is no longer kept across loads.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) => go.kept = false;
    }

    public struct Scene
    {
    }
}
