// Stand-in of the Unity engine, not Unity itself: the members the game's scripts call, and the few
// the host needs to drive them (Engine). No renderer and no real physics; one line is printed for
// what would be heard or seen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public virtual string name { get; set; }

        /// <summary>
        /// Only the object itself is marked: its children are still removed at the next load here,
        /// while Unity keeps a root object's whole hierarchy.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) {
            (target as GameObject ?? ((Component)target).gameObject)._kept = true;
        }
    }

    public enum RuntimeInitializeLoadType { BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    // The host's side of the engine: boot, the frame clock and scene loads.
    public static class Engine {
        public const float DELTA_TIME = 1f / 60;
        public static readonly List<GameObject> objects = new List<GameObject>();
        // Builds the objects of the scene that has just been loaded.
        public static Action<string> sceneBuilder;
        internal static float _time;
        internal static string _sceneName = "";
        internal static string _nextScene;
        internal static readonly List<(MonoBehaviour owner, float at, string method)> _invokes = new List<(MonoBehaviour, float, string)>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> _routines = new List<(MonoBehaviour, IEnumerator)>();
        private static bool _booted;

        // Runs the game assembly's [RuntimeInitializeOnLoadMethod] hooks, once.
        public static void Boot(Assembly game) {
            if (_booted) {
                return;
            }
            _booted = true;
            foreach (MethodInfo method in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))) {
                if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) {
                    method.Invoke(null, null);
                }
            }
        }

        public static void Frame() {
            _time += DELTA_TIME;
            List<MonoBehaviour> scripts = objects.Where(o => o.activeSelf).SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (MonoBehaviour script in scripts.Where(b => !b._started)) {
                script._started = true;
                Call(script, "Start");
            }
            foreach (MonoBehaviour script in scripts) {
                Call(script, "Update");
            }
            foreach (var invoke in _invokes.Where(i => i.at <= _time).ToList()) {
                _invokes.Remove(invoke);
                if (!invoke.owner.gameObject._destroyed) {
                    Call(invoke.owner, invoke.method);
                }
            }
            foreach (var routine in _routines.ToList()) {
                // A coroutine that yields an AsyncOperation waits till it is done.
                if (routine.owner.gameObject._destroyed || !(routine.routine.Current is AsyncOperation op && !op.isDone) && !Run(routine.routine.MoveNext)) {
                    _routines.Remove(routine);
                }
            }
            // Bodies on inactive objects move too here; Unity's physics leaves inactive objects
            // still.
            foreach (Rigidbody2D body in objects.SelectMany(o => o.GetComponents<Rigidbody2D>())) {
                body.Step(DELTA_TIME);
            }
            Input.Clear();
            if (_nextScene != null) {
                LoadScene();
            }
        }

        // The scene's objects go, the kept ones stay, and the host builds the new scene.
        private static void LoadScene() {
            // Removed objects get no OnDestroy call here, unlike Unity, which calls it when their
            // scene unloads.
            foreach (GameObject obj in objects.Where(o => !o._kept).ToList()) {
                objects.Remove(obj);
                obj._destroyed = true;
            }
            _sceneName = _nextScene;
            _nextScene = null;
            Console.WriteLine("scene " + _sceneName);
            sceneBuilder?.Invoke(_sceneName);
        }

        // As in Unity, a script's exception is printed and the game goes on.
        internal static bool Run(Func<bool> step) {
            try {
                return step();
            } catch (Exception e) {
                Console.WriteLine("Exception: " + (e.InnerException ?? e).Message);
                return false;
            }
        }

        // Calls a script's own (also private) method by name; false when it has none.
        internal static bool Call(object target, string methodName, object value = null) {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) {
                Run(() => {
                    method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
                    return true;
                });
            }
            return method != null;
        }
    }

    public class GameObject : Object {
        internal bool _kept;
        internal bool _destroyed;
        private readonly List<Component> _components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name, params Type[] components) {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
            foreach (Type type in components) {
                AddComponent(type);
            }
        }

        public static GameObject Find(string name) {
            // Only the object's own active flag is checked, so a child of an inactive parent is
            // found here; Unity finds only objects active in the hierarchy.
            return Engine.objects.FirstOrDefault(o => o.activeSelf && o.name == name);
        }

        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) {
            activeSelf = value;
        }

        // Awake runs at once, as in Unity.
        public Component AddComponent(Type type) {
            // Awake runs even on an inactive object here; Unity delays it until the object is
            // first activated.
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            _components.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>() {
            return _components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() {
            return _components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>() where T : class {
            // Inactive objects are searched too here; by default Unity's search skips them.
            return GetComponent<T>() ?? transform._children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public void SendMessage(string methodName, object value = null) {
            if (!GetComponents<MonoBehaviour>().Aggregate(false, (found, script) => Engine.Call(script, methodName, value) | found)) {
                Debug.Log("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : class {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Transform : Component, IEnumerable {
        internal readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;
        /// <summary>
        /// A plain world position: moving a parent leaves its children in place here, while Unity
        /// moves them with it.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent {
            get => _parent;
            set {
                _parent?._children.Remove(this);
                _parent = value;
                _parent?._children.Add(this);
            }
        }

        public IEnumerator GetEnumerator() {
            return _children.GetEnumerator();
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool _started;

        public void Invoke(string methodName, float time) {
            Engine._invokes.Add((this, Engine._time + time, methodName));
        }

        // Runs to the first yield at once, then on in each frame.
        public void StartCoroutine(IEnumerator routine) {
            // Coroutines stop here only when their object is destroyed; Unity also stops them when
            // the object is deactivated.
            if (Engine.Run(routine.MoveNext)) {
                Engine._routines.Add((this, routine));
            }
        }
    }

    public class AsyncOperation {
        public bool isDone;
    }

    public class Camera : Behaviour {
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs {
        public static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) {
            return values.GetValueOrDefault(key, defaultValue);
        }

        public static void SetInt(string key, int value) {
            values[key] = value;
        }
    }

    // An AudioClip for each file of Resources/<path> beside the program, named by the file.
    public static class Resources {
        public static Object[] LoadAll(string path) {
            // A missing folder throws here, where Unity returns an empty array; every file becomes
            // an AudioClip whatever its type.
            return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", path))
                .Select(f => new AudioClip { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }
    }

    public class AudioClip : Object {
    }

    public class AudioSource : Behaviour {
        public void PlayOneShot(AudioClip clip) {
            Console.WriteLine("sound " + clip.name);
        }
    }

    public enum RuntimePlatform { IPhonePlayer, Android }

    public static class Application {
        // The setting UNITY_PLATFORM: Android (the default) or IPhonePlayer.
        public static RuntimePlatform platform => Enum.Parse<RuntimePlatform>(Environment.GetEnvironmentVariable("UNITY_PLATFORM") ?? "Android");

        public static void OpenURL(string url) {
            Console.WriteLine("open " + url);
        }
    }

    public enum KeyCode { Escape }

    public static class Input {
        private static readonly HashSet<string> _down = new HashSet<string>();
        private static readonly HashSet<string> _up = new HashSet<string>();

        public static bool GetKeyDown(string name) {
            // An unknown key name gives false here; Unity throws for a name it doesn't know.
            return _down.Contains(name);
        }

        public static bool GetKeyDown(KeyCode key) {
            return GetKeyDown(key.ToString());
        }

        public static bool GetKeyUp(string name) {
            return _up.Contains(name);
        }

        // The host presses and releases keys; each is down or up for the next frame only.
        public static void Press(string name) {
            _down.Add(name);
        }

        public static void Release(string name) {
            _up.Add(name);
        }

        internal static void Clear() {
            _down.Clear();
            _up.Clear();
        }
    }

    public static class Random {
        private static readonly System.Random _random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) {
            return _random.Next(minInclusive, maxExclusive);
        }
    }

    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v) {
            return new Vector2(v.x, v.y);
        }

        public override string ToString() {
            return $"({x:0.00}, {y:0.00})";
        }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator *(Vector3 v, float d) {
            return new Vector3(v.x * d, v.y * d, v.z * d);
        }

        public override string ToString() {
            return $"({x:0.00}, {y:0.00}, {z:0.00})";
        }
    }

    // No collision detection: the host delivers collisions.
    public class Rigidbody2D : Component {
        private const float _GRAVITY = -9.81f;
        private Vector2 _force;
        public Vector2 velocity;
        public float angularVelocity;

        public void AddForce(Vector2 force) {
            _force = new Vector2(_force.x + force.x, _force.y + force.y);
        }

        // Force (mass 1) and gravity change the velocity, the velocity moves the body.
        internal void Step(float deltaTime) {
            velocity = new Vector2(velocity.x + _force.x * deltaTime, velocity.y + (_force.y + _GRAVITY) * deltaTime);
            _force = new Vector2(0, 0);
            Vector3 pos = transform.position;
            transform.position = new Vector3(pos.x + velocity.x * deltaTime, pos.y + velocity.y * deltaTime, pos.z);
        }
    }

    public class Collider2D : Behaviour {
    }

    public struct ContactPoint2D {
        public Vector2 normal;
        public Vector2 relativeVelocity;
    }

    public class Collision2D {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
    }

    public class Sprite : Object {
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;
    }

    public class ParticleSystem : Component {
        public void Play() {
            Console.WriteLine("particle " + name);
        }
    }

    public class Texture : Object {
    }

    public class Texture2D : Texture {
    }
}
