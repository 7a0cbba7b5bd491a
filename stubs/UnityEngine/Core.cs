// A stand-in for the Unity engine: objects, components, transforms, the player loop, coroutines,
// scenes, Resources and Application. Plain and deterministic: no window, no sound device, and time
// advances a fixed 1/60 s a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Engine-side types whose serialized state holds object references (events, navigation) copy
    /// themselves for Instantiate, re-pointing those references.
    /// </summary>
    public interface IEngineCloneable
    {
        object CloneWith(Func<Object, Object> remap);
    }

    public class Object
    {
        private static int nextInstanceId = 1;
        private readonly int instanceId = nextInstanceId++;
        private string objectName = string.Empty;

        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = ReferenceEquals(a, null) || a.destroyed;
            var bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;
        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>
        /// Both Instantiate overloads drop the rotation, and the copy's position is set as its
        /// local position; Unity also gives the copy the rotation passed in.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position);

        public static void Destroy(Object obj) => Engine.Destroy(obj, false);
        public static void DestroyImmediate(Object obj) => Engine.Destroy(obj, true);

        public static void DontDestroyOnLoad(Object target)
        {
            // For an object with a parent, this stub moves that object's whole root into the
            // DontDestroyOnLoad scene; Unity applies DontDestroyOnLoad only to root objects and
            // warns for any other.
            var gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject == null) return;
            var root = gameObject.transform.root.gameObject;
            Engine.SetScene(root, Engine.DontDestroyOnLoadScene);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type, false).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            Engine.SendMessage(instance, "Awake");
            Engine.SendMessage(instance, "OnEnable");
            return instance;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool activeInHierarchyValue;
        internal bool isAsset;
        internal Scene sceneValue;
        private Transform transformValue;

        public GameObject(string name) : this(name, Array.Empty<Type>()) { }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            isAsset = Engine.CreatingAssets;
            sceneValue = isAsset ? default : Engine.ActiveScene;
            var transformType = componentTypes.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform);
            transformValue = (Transform)Activator.CreateInstance(transformType, true);
            transformValue.gameObjectValue = this;
            components.Add(transformValue);
            Engine.Register(this);
            Engine.RefreshActive(this);
            foreach (var type in componentTypes.Where(type => !typeof(Transform).IsAssignableFrom(type)))
            {
                AddComponent(type);
            }
        }

        public Transform transform => transformValue;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeInHierarchyValue && !destroyed;

        public bool CompareTag(string tagName) => tag == tagName;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return transformValue;

            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObjectValue = this;
            components.Add(component);
            Engine.Register(component);
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { require.m_Type0, require.m_Type1 })
                {
                    if (required != null && GetComponent(required) == null) AddComponent(required);
                }
            }

            if (activeInHierarchy && !Engine.Building) Engine.Activate(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var component in components)
            {
                if (!component.destroyed && type.IsInstanceOfType(component)) return component;
            }
            return null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (activeInHierarchy || includeInactive)
            {
                var own = GetComponent(typeof(T));
                if (own != null) return (T)(object)own;
            }
            foreach (var child in transform.children.ToArray())
            {
                var found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (var current = transform; current != null; current = current.parentValue)
            {
                var found = current.gameObject.GetComponent(typeof(T));
                if (found != null) return (T)(object)found;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null)
        {
            // A message that no script handles is skipped without a word here; Unity's default
            // SendMessage option logs an error when nothing receives the message.
            foreach (var component in components.ToArray())
            {
                if (component is Behaviour) Engine.SendMessage(component, methodName, value);
            }
        }

        /// <summary>
        /// A name finds the first active object so named; a path with slashes walks down from an
        /// active object of the first name (from a root with a leading slash).
        /// </summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            var fromRoot = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var candidate in Engine.SceneObjects())
            {
                if (!candidate.activeInHierarchy || candidate.name != parts[0]) continue;
                if (fromRoot && candidate.transform.parentValue != null) continue;
                var current = candidate.transform;
                for (var i = 1; i < parts.Length && current != null; i++)
                {
                    current = current.children.FirstOrDefault(child => child.name == parts[i] && child.gameObject.activeInHierarchy);
                }
                if (current != null) return current.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject => gameObjectValue;
        public Transform transform => gameObjectValue?.transform;

        public override string name
        {
            get => gameObjectValue != null ? gameObjectValue.name : base.name;
            set { if (gameObjectValue != null) gameObjectValue.name = value; else base.name = value; }
        }

        public string tag => gameObject.tag;

        public bool CompareTag(string tagName) => gameObject.CompareTag(tagName);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObject != null && gameObject.activeInHierarchy && awoken && !Engine.Building)
                {
                    Engine.SendMessage(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => enabledValue && gameObject != null && gameObject.activeInHierarchy && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            // On an inactive object, the coroutine is still made and returned, and Step at once
            // marks it finished with nothing logged; Unity logs an error and starts no coroutine.
            var coroutine = new Coroutine(this, routine);
            Engine.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null) coroutine.finished = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal bool finished;
        private int resumeFrame;
        private float resumeTime = -1f;
        private bool waitingForEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool ReadyInUpdate =>
            !finished && !waitingForEndOfFrame && Engine.FrameCount >= resumeFrame && Time.time >= resumeTime - 1E-05f;

        internal bool ReadyAtEndOfFrame => !finished && waitingForEndOfFrame;

        internal void Step()
        {
            waitingForEndOfFrame = false;
            resumeTime = -1f;
            if (finished) return;
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                finished = true;
                return;
            }

            bool moved;
            try
            {
                moved = routine.MoveNext();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                finished = true;
                return;
            }

            if (!moved)
            {
                finished = true;
                return;
            }

            switch (routine.Current)
            {
                case WaitForSeconds wait:
                    resumeTime = Time.time + wait.seconds;
                    resumeFrame = Engine.FrameCount + 1;
                    return;
                case WaitForEndOfFrame _:
                    waitingForEndOfFrame = true;
                    return;
                // Yielding another Coroutine or a nested IEnumerator lands here and only resumes
                // the next frame; Unity waits until that nested routine finishes.
                default:
                    resumeFrame = Engine.FrameCount + 1;
                    return;
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            // World position is the sum of the ancestors' local positions, so parent rotation and
            // scale play no part; in Unity, world position goes through the parent's full rotation
            // and scale.
            get => parentValue == null ? localPosition : parentValue.position + localPosition;
            set => localPosition = parentValue == null ? value : value - parentValue.position;
        }

        public Transform parent => parentValue;

        public Transform root
        {
            get
            {
                var current = this;
                while (current.parentValue != null) current = current.parentValue;
                return current;
            }
        }

        public int childCount => children.Count;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentValue) return;
            var world = position;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            // Only the world position is kept; Unity's worldPositionStays also keeps the world
            // rotation and scale.
            if (worldPositionStays) position = world;
            var newScene = newParent != null ? newParent.gameObject.sceneValue : gameObject.sceneValue;
            if (!gameObject.isAsset) Engine.SetScene(gameObject, newScene);
            Engine.RefreshActive(gameObject);
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// A root always reports index 0 here; Unity gives a root its place among the scene's root
        /// objects.
        /// </summary>
        public int GetSiblingIndex() => parentValue == null ? 0 : parentValue.children.IndexOf(this);

        public void DetachChildren()
        {
            foreach (var child in children.ToArray()) child.SetParent(null);
        }

        /// <summary>
        /// A relative path of child names; inactive children are found too.
        /// </summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(child => child.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public bool IsChildOf(Transform other)
        {
            for (var current = this; current != null; current = current.parentValue)
            {
                if (current == other) return true;
            }
            return false;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// The rectangle's size is always sizeDelta, because this stub has no anchors; in Unity
        /// that holds only when the anchors meet, and stretched anchors add the parent's size. For
        /// example, sizeDelta (200, 50) with the middle pivot gives x from -100 to 100 and y from
        /// -25 to 25.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }

        /// <summary>
        /// Corners of the rectangle around the position, scaled by the local scale: bottom left,
        /// top left, top right, bottom right.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // Only this transform's own scale, with its sign dropped, multiplies the corners;
            // rotation and the parents' scale are ignored, while Unity maps the corners through
            // the full local-to-world transform.
            var r = rect;
            var p = position;
            var sx = Math.Abs(localScale.x);
            var sy = Math.Abs(localScale.y);
            fourCornersArray[0] = new Vector3(p.x + r.xMin * sx, p.y + r.yMin * sy, p.z);
            fourCornersArray[1] = new Vector3(p.x + r.xMin * sx, p.y + r.yMax * sy, p.z);
            fourCornersArray[2] = new Vector3(p.x + r.xMax * sx, p.y + r.yMax * sy, p.z);
            fourCornersArray[3] = new Vector3(p.x + r.xMax * sx, p.y + r.yMin * sy, p.z);
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.FrameDelta;
        /// <summary>
        /// FixedUpdate runs exactly once a frame, with the frame's step; in Unity, fixedDeltaTime
        /// defaults to 0.02 s, and FixedUpdate can run zero or more times in a frame.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameDelta;
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed; Unity reports the real window or display size.
        /// </summary>
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }

    public static class Application
    {
        /// <summary>
        /// A folder the host sets; it starts as a folder under the system's temporary path.
        /// </summary>
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-stand-in");

        public static void Quit()
        {
            if (Engine.HasQuit) return;
            foreach (var behaviour in Engine.LiveBehaviours()) Engine.SendMessage(behaviour, "OnApplicationQuit");
            Engine.HasQuit = true;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Every logged line, and every exception a script threw, in order; the host prints them.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void LogWarning(object message) => Messages.Add("warning: " + message);
        public static void LogError(object message) => Messages.Add("error: " + message);

        public static void LogException(Exception exception)
        {
            Exceptions.Add(exception);
            Messages.Add("exception: " + exception.GetType().Name + ": " + exception.Message);
        }
    }

    public static class Random
    {
        /// <summary>
        /// Seed 0 makes every run give the same sequence, and Reset seeds with 0 again; Unity seeds
        /// its generator differently each time it starts.
        /// </summary>
        internal static System.Random generator = new System.Random(0);

        public static void InitState(int seed) => generator = new System.Random(seed);
        /// <summary>
        /// NextDouble stays below 1, so max is reached only through float rounding, unlike Unity's
        /// float Range, whose max is inclusive.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * (float)generator.NextDouble();
        public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Paths take forward slashes, as the engine's do: one with backslashes finds nothing.</summary>
        private static string Normalize(string path) => path.Trim('/');

        /// <summary>
        /// The host registers what the engine would find under a Resources folder.
        /// </summary>
        public static void Register(string path, Object asset) => registry[Normalize(path)] = asset;

        public static Object Load(string path) => registry.TryGetValue(Normalize(path), out var asset) ? asset : null;

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenu : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextArea : Attribute
    {
        public TextArea(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    /// <summary>
    /// The host's side of the stand-in: it registers scenes, starts the first one and runs frames.
    /// </summary>
    public static class Engine
    {
        public const float FrameDelta = 1f / 60f;

        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), (MethodInfo method, bool takesArgument)> messageCache = new Dictionary<(Type, string), (MethodInfo, bool)>();
        private static string pendingScene;
        private static int sceneHandle;

        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly Scene DontDestroyOnLoadScene = new Scene("DontDestroyOnLoad", -1);
        internal static Scene ActiveScene;

        /// <summary>True while a scene is being built: components wait for the whole scene before Awake.</summary>
        public static bool Building { get; private set; }

        /// <summary>True while the host makes prefabs and other assets that belong to no scene.</summary>
        public static bool CreatingAssets { get; private set; }

        public static int FrameCount { get; private set; }
        public static bool HasQuit { get; internal set; }

        // The other parts of the stand-in join the loop through these hooks from their module
        // initializers; Reset keeps them.

        /// <summary>Runs at the start of each frame, before the scripts: the input stand-in's hook.</summary>
        public static event Action BeforeFrame;

        /// <summary>Runs after Update and the coroutines: the animators' hook.</summary>
        public static event Action AfterUpdate;

        /// <summary>Runs after the physics step of FixedUpdate.</summary>
        public static event Action FixedStep;

        /// <summary>Runs after LateUpdate: the cameras' hook.</summary>
        public static event Action AfterLateUpdate;

        public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;

        /// <summary>Makes prefabs and other assets: objects that are in no scene and never wake.</summary>
        public static T CreateAsset<T>(Func<T> make)
        {
            var before = CreatingAssets;
            CreatingAssets = true;
            try { return make(); }
            finally { CreatingAssets = before; }
        }

        /// <summary>Clears the whole engine; scripts' static fields are theirs to keep.</summary>
        public static void Reset()
        {
            foreach (var gameObject in gameObjects.ToArray()) DestroyNow(gameObject);
            gameObjects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            Coroutines.Clear();
            sceneBuilders.Clear();
            Resources.registry.Clear();
            Debug.Messages.Clear();
            Debug.Exceptions.Clear();
            pendingScene = null;
            FrameCount = 0;
            Time.time = 0;
            HasQuit = false;
            ActiveScene = default;
            Random.InitState(0);
            SceneManager.ClearHandlers();
            ResetHooks?.Invoke();
        }

        /// <summary>The other parts of the stand-in clear their own state here.</summary>
        public static event Action ResetHooks;

        /// <summary>Loads the first scene at once.</summary>
        public static void Start(string sceneName)
        {
            LoadSceneNow(sceneName);
        }

        public static void RequestSceneLoad(string sceneName)
        {
            // An unregistered scene throws here; Unity's LoadScene logs an error for a scene that
            // is not in the build and carries on.
            if (!sceneBuilders.ContainsKey(sceneName)) throw new ArgumentException($"Scene '{sceneName}' is not registered.");
            pendingScene = sceneName;
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count && !HasQuit; i++) Frame();
        }

        public static void Frame()
        {
            if (HasQuit) return;
            FrameCount++;
            Time.time += FrameDelta;

            BeforeFrame?.Invoke();
            RunStarts();

            Broadcast("FixedUpdate");
            FixedStep?.Invoke();

            Broadcast("Update");
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.ReadyInUpdate) coroutine.Step();
            }
            AfterUpdate?.Invoke();

            // Scripts woken during Update start before LateUpdate, as the engine's delayed start does.
            RunStarts();
            Broadcast("LateUpdate");
            AfterLateUpdate?.Invoke();

            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.ReadyAtEndOfFrame) coroutine.Step();
            }
            Coroutines.RemoveAll(coroutine => coroutine.finished);

            FlushDestroys();
            if (pendingScene != null)
            {
                var sceneName = pendingScene;
                pendingScene = null;
                LoadSceneNow(sceneName);
            }
        }

        private static void LoadSceneNow(string sceneName)
        {
            foreach (var gameObject in gameObjects.Where(g => g.transform.parentValue == null && g.sceneValue != DontDestroyOnLoadScene && !g.isAsset).ToArray())
            {
                DestroyNow(gameObject);
            }

            ActiveScene = new Scene(sceneName, ++sceneHandle);
            Building = true;
            var firstNew = gameObjects.Count;
            try
            {
                sceneBuilders[sceneName]();
            }
            finally
            {
                Building = false;
            }

            foreach (var gameObject in gameObjects.Skip(firstNew).Where(g => !g.isAsset && g.transform.parentValue == null).ToArray())
            {
                RefreshActive(gameObject);
            }

            SceneManager.RaiseSceneLoaded(ActiveScene);
            RunStarts();
        }

        internal static void RunStarts()
        {
            bool startedAny;
            do
            {
                startedAny = false;
                foreach (var behaviour in behaviours.ToArray())
                {
                    if (behaviour.started || !behaviour.isActiveAndEnabled || IsPendingDestroy(behaviour)) continue;
                    behaviour.started = true;
                    startedAny = true;
                    SendMessage(behaviour, "Start");
                }
            } while (startedAny);
        }

        private static bool IsPendingDestroy(Component component) =>
            pendingDestroy.Contains(component) || pendingDestroy.OfType<GameObject>().Any(g => component.transform.IsChildOf(g.transform));

        private static void Broadcast(string message)
        {
            foreach (var behaviour in behaviours.ToArray())
            {
                if (!behaviour.isActiveAndEnabled || !behaviour.started) continue;
                SendMessage(behaviour, message);
            }
        }

        internal static IEnumerable<Behaviour> LiveBehaviours() => behaviours.ToArray();

        internal static IEnumerable<GameObject> SceneObjects() => gameObjects.Where(g => !g.isAsset && !g.destroyed);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject))
            {
                return SceneObjects().Where(g => includeInactive || g.activeInHierarchy);
            }

            var result = new List<Object>();
            foreach (var gameObject in SceneObjects())
            {
                if (!includeInactive && !gameObject.activeInHierarchy) continue;
                foreach (var component in gameObject.components)
                {
                    if (component.destroyed || !type.IsInstanceOfType(component)) continue;
                    result.Add(component);
                }
            }
            return result;
        }

        internal static void Register(GameObject gameObject) => gameObjects.Add(gameObject);

        internal static void Register(Component component)
        {
            if (component is Behaviour behaviour) behaviours.Add(behaviour);
        }

        internal static void SetScene(GameObject gameObject, Scene scene)
        {
            gameObject.sceneValue = scene;
            foreach (var child in gameObject.transform.children) SetScene(child.gameObject, scene);
        }

        /// <summary>
        /// Recomputes activeInHierarchy below an object and sends Awake, OnEnable and OnDisable as
        /// that changes, parents first.
        /// </summary>
        internal static void RefreshActive(GameObject gameObject)
        {
            if (Building)
            {
                SetActiveFlags(gameObject, new List<(GameObject, bool)>());
                return;
            }

            // The whole subtree takes its new state first, then the messages go out, parents first,
            // so a script waking up finds its children active.
            var changed = new List<(GameObject gameObject, bool active)>();
            SetActiveFlags(gameObject, changed);
            foreach (var (target, active) in changed)
            {
                if (active)
                {
                    foreach (var component in target.components.ToArray()) Activate(component);
                }
                else
                {
                    foreach (var component in target.components.ToArray())
                    {
                        if (component is Behaviour behaviour && behaviour.awoken && behaviour.enabledValue && !behaviour.destroyed) SendMessage(behaviour, "OnDisable");
                    }
                    StopCoroutines(target);
                }
            }
        }

        private static void SetActiveFlags(GameObject gameObject, List<(GameObject, bool)> changed)
        {
            var parent = gameObject.transform.parentValue;
            var shouldBeActive = !Building && gameObject.activeSelfValue && !gameObject.isAsset && !gameObject.destroyed &&
                                 (parent == null || parent.gameObject.activeInHierarchyValue);
            if (gameObject.activeInHierarchyValue != shouldBeActive)
            {
                gameObject.activeInHierarchyValue = shouldBeActive;
                changed.Add((gameObject, shouldBeActive));
            }

            foreach (var child in gameObject.transform.children.ToArray()) SetActiveFlags(child.gameObject, changed);
        }

        internal static void Activate(Component component)
        {
            if (!(component is Behaviour behaviour) || component.destroyed || !component.gameObject.activeInHierarchyValue) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                SendMessage(behaviour, "Awake");
            }
            if (behaviour.enabledValue && component.gameObject.activeInHierarchyValue && !component.destroyed) SendMessage(behaviour, "OnEnable");
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null) return;
            if (!(obj is GameObject) && !(obj is Component))
            {
                // ScriptableObjects and other plain objects are marked destroyed at once, with no
                // OnDisable or OnDestroy; Unity defers Destroy to the end of the frame and sends a
                // ScriptableObject both messages.
                obj.destroyed = true;
                return;
            }
            if (immediate) DestroyNow(obj);
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        private static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is Component component)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it with an error
                // message.
                if (component is Transform) return;
                if (component is Behaviour behaviour && behaviour.awoken)
                {
                    if (behaviour.enabledValue && component.gameObject.activeInHierarchyValue) SendMessage(behaviour, "OnDisable");
                    SendMessage(behaviour, "OnDestroy");
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                if (component is Behaviour b) behaviours.Remove(b);
                return;
            }

            var gameObject = (GameObject)obj;
            if (gameObject.activeInHierarchyValue)
            {
                gameObject.activeSelfValue = false;
                RefreshActive(gameObject);
            }
            DestroyTree(gameObject);
            gameObject.transform.parentValue?.children.Remove(gameObject.transform);
            gameObject.transform.parentValue = null;
        }

        private static void DestroyTree(GameObject gameObject)
        {
            foreach (var child in gameObject.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var component in gameObject.components.ToArray())
            {
                if (component is Behaviour behaviour && behaviour.awoken) SendMessage(behaviour, "OnDestroy");
                component.destroyed = true;
                if (component is Behaviour b) behaviours.Remove(b);
            }
            StopCoroutines(gameObject);
            gameObject.destroyed = true;
            gameObjects.Remove(gameObject);
        }

        private static void StopCoroutines(GameObject gameObject)
        {
            foreach (var coroutine in Coroutines.Where(c => c.owner != null && c.owner.gameObjectValue == gameObject)) coroutine.finished = true;
        }

        /// <summary>
        /// Calls a message by name, private ones included, as the engine does; a script's exception
        /// is logged and the frame goes on.
        /// </summary>
        public static void SendMessage(Object target, string message, object argument = null)
        {
            var type = target.GetType();
            if (!messageCache.TryGetValue((type, message), out var found))
            {
                MethodInfo method = null;
                for (var current = type; current != null && method == null; current = current.BaseType)
                {
                    method = current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                }
                found = (method, method != null && method.GetParameters().Length == 1);
                messageCache[(type, message)] = found;
            }

            if (found.method == null) return;
            try
            {
                // Any return value is dropped, so a Start written as an IEnumerator never runs its
                // body here; Unity runs such a Start as a coroutine.
                found.method.Invoke(target, found.takesArgument ? new[] { argument } : null);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException ?? exception);
            }
        }

        /// <summary>
        /// Instantiate: clones a GameObject tree with its components, names the copy
        /// "&lt;name&gt;(Clone)" and re-points references that lead inside the clone.
        /// </summary>
        internal static Object Clone(Object original, Vector3 position)
        {
            if (original is ScriptableObject scriptable)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(scriptable.GetType(), true);
                // Every field of the copy is copied, private and non-serialized ones included;
                // Unity's Instantiate copies only a ScriptableObject's serialized state.
                CopyFields(scriptable, copy, o => o, true);
                copy.name = scriptable.name + "(Clone)";
                return copy;
            }

            var sourceObject = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(sourceObject, map);
            clone.name = sourceObject.name + "(Clone)";
            Remap(sourceObject, map);

            clone.transform.localPosition = position;
            SetScene(clone, ActiveScene);
            RefreshActive(clone);
            return original is GameObject ? clone : map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = source.tag, layer = source.layer };
            clone.isAsset = false;
            clone.activeSelfValue = source.activeSelfValue;
            clone.activeInHierarchyValue = false;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            clone.transform.localRotation = source.transform.localRotation;
            if (source.transform is RectTransform sourceRect && clone.transform is RectTransform cloneRect)
            {
                cloneRect.anchoredPosition = sourceRect.anchoredPosition;
                cloneRect.sizeDelta = sourceRect.sizeDelta;
                cloneRect.pivot = sourceRect.pivot;
            }

            foreach (var component in source.components)
            {
                if (component is Transform || component.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.gameObjectValue = clone;
                clone.components.Add(copy);
                Register(copy);
                map[component] = copy;
            }

            foreach (var child in source.transform.children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.parentValue = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        private static void Remap(GameObject source, Dictionary<Object, Object> map)
        {
            Func<Object, Object> remap = o => !ReferenceEquals(o, null) && map.TryGetValue(o, out var mapped) ? mapped : o;
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(component, pair.Value, remap, IsEngineType(component.GetType()));
                }
            }
        }

        private static bool IsEngineType(Type type) => type.Assembly == typeof(Engine).Assembly;

        private static void CopyFields(object source, object target, Func<Object, Object> remap, bool allFields)
        {
            for (var type = source.GetType(); type != null && type != typeof(Component) && type != typeof(ScriptableObject) && type != typeof(Object); type = type.BaseType)
            {
                var engineType = IsEngineType(type);
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.IsInitOnly) continue;
                    var serialized = engineType || allFields || field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                    if (!serialized) continue;
                    field.SetValue(target, CopyValue(field.GetValue(source), remap));
                }
            }
        }

        private static object CopyValue(object value, Func<Object, Object> remap)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object unityObject:
                    return remap(unityObject);
                case IEngineCloneable cloneable:
                    return cloneable.CloneWith(remap);
                case Array array when typeof(Object).IsAssignableFrom(array.GetType().GetElementType()):
                    var arrayCopy = (Array)array.Clone();
                    for (var i = 0; i < arrayCopy.Length; i++) arrayCopy.SetValue(remap((Object)arrayCopy.GetValue(i)), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(remap((Object)item));
                    return listCopy;
                default:
                    // Any other value, such as a List<int> or an instance of a serializable class,
                    // is shared by reference between original and copy; Unity's serializer gives
                    // the copy its own instance.
                    return value;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        private readonly string sceneName;
        private readonly int handle;

        internal Scene(string name, int handle)
        {
            sceneName = name;
            this.handle = handle;
        }

        public string name => sceneName;

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle && a.sceneName == b.sceneName;
        public static bool operator !=(Scene a, Scene b) => !(a == b);
        public override bool Equals(object obj) => obj is Scene s && s == this;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => Engine.ActiveScene;

        /// <summary>The swap happens at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestSceneLoad(sceneName);

        internal static void RaiseSceneLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        internal static void ClearHandlers() => sceneLoaded = null;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
