// A stand-in for the engine: the frame loop, physics contacts, scenes, time, input, the console
// and the host's few controls (register scenes and load the first, step a frame, set the pointer,
// the left button and a key, tell whether Quit was called). It is not the engine; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float frameTime = 1f / 60;

        // The loaded scene's objects, active or not; prefabs are not among them.
        public static readonly List<GameObject> objects = new List<GameObject>();
        // The project's layer names, by number.
        public static string[] layers = { "Default" };
        public static bool quitCalled { get; internal set; }

        internal static readonly List<Object> destroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static (string name, Action build)[] scenes = { };
        internal static int sceneIndex, pendingScene = -1;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static int frame;
        static float fixedTime;

        // Registers the scenes in build order and loads the first.
        public static void Start(params (string name, Action build)[] buildOrder)
        {
            scenes = buildOrder;
            quitCalled = false;
            Time.timeScale = 1;
            fixedTime = 0;
            Input.Reset();
            Load(0);
        }

        // Takes an object out of the scene, as the engine holds a prefab: it gets no frames and
        // outlives scene loads.
        public static GameObject Asset(GameObject prefab)
        {
            foreach (Transform part in prefab.GetComponentsInChildren<Transform>(true))
            {
                part.gameObject.asset = true;
                objects.Remove(part.gameObject);
            }
            return prefab;
        }

        public static void SetPointer(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);
        public static void SetButton(bool down)
        {
            if (down) Input.pressed = true;
            else Input.released = true;
        }

        public static void PressKey(KeyCode key) => Input.pending.Add(key);

        // One frame: fixed steps with physics, Update, coroutines, LateUpdate, then destroys and a
        // pending scene load.
        public static void Step()
        {
            frame++;
            Input.BeginFrame();
            float deltaTime = frameTime * Time.timeScale;
            for (fixedTime += deltaTime; fixedTime >= Time.fixedDeltaTime - 1e-5f; fixedTime -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics();
            }
            Time.deltaTime = deltaTime;
            Broadcast("Update");
            RunCoroutines();
            Broadcast("LateUpdate");
            foreach (Object obj in destroys.ToList()) DestroyNow(obj);
            destroys.Clear();
            if (pendingScene >= 0) Load(pendingScene);
        }

        static void Load(int index)
        {
            pendingScene = -1;
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(component => component.destroyed = true);
            }
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            touching.Clear();
            sceneIndex = index;
            Console.WriteLine("Scene loaded: " + scenes[index].name);
            scenes[index].build();
        }

        static bool Live(MonoBehaviour script) => !script.destroyed && script.enabled && script.gameObject.activeInHierarchy;

        static void Broadcast(string message)
        {
            List<MonoBehaviour> scripts = objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour script in scripts)
            {
                if (script.started || !Live(script)) continue;
                script.started = true;
                Send(script, "Start");
            }
            foreach (MonoBehaviour script in scripts)
                if (Live(script)) Send(script, message);
        }

        // Calls the script's method of that name, private or public, when it declares one.
        internal static void Send(MonoBehaviour script, string message, object argument = null)
        {
            if (!messages.TryGetValue((script.GetType(), message), out MethodInfo method))
                messages[(script.GetType(), message)] = method =
                    script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            try
            {
                method.Invoke(script, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        // Bodies move by their velocity; circles that begin to overlap, with a body on at least one
        // side and not the same body, send trigger or collision messages to both objects.
        static void Physics()
        {
            List<GameObject> active = objects.Where(go => go.activeInHierarchy).ToList();
            foreach (Rigidbody2D body in active.SelectMany(go => go.components.OfType<Rigidbody2D>()))
                body.transform.position += (Vector3)(body.linearVelocity * Time.fixedDeltaTime);

            // Unlike Unity, only circle colliders are tested and overlapping bodies are not pushed
            // apart. Only Enter messages go out: a pair that separates just drops out of touching,
            // with no Exit or Stay message.
            List<CircleCollider2D> circles = active.SelectMany(go => go.components.OfType<CircleCollider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < circles.Count; i++)
                for (int j = i + 1; j < circles.Count; j++)
                {
                    CircleCollider2D a = circles[i], b = circles[j];
                    if (ReferenceEquals(a.body, b.body) || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                    if (Vector2.Distance(a.transform.position, b.transform.position) >= a.worldRadius + b.worldRadius) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    Tell(a.gameObject, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? b : new Collision2D(b.gameObject));
                    Tell(b.gameObject, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? a : new Collision2D(a.gameObject));
                }
            touching = now;
        }

        static void Tell(GameObject go, string message, object argument)
        {
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToList()) Send(script, message, argument);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.done || coroutine.frame == frame) continue;
                if (coroutine.after != null ? !coroutine.after.done : (coroutine.wait -= Time.deltaTime) > 1e-5f) continue;
                Advance(coroutine);
            }
            coroutines.RemoveAll(coroutine => coroutine.done);
        }

        // Runs the body up to its next yield: null waits a frame, WaitForSeconds waits scaled time,
        // a Coroutine waits for that one to end.
        static void Advance(Coroutine coroutine)
        {
            coroutine.frame = frame;
            coroutine.wait = 0;
            coroutine.after = null;
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e.GetType().Name + ": " + e.Message);
                more = false;
            }
            if (!more) coroutine.done = true;
            else if (coroutine.routine.Current is WaitForSeconds wait) coroutine.wait = wait.seconds;
            else coroutine.after = coroutine.routine.Current as Coroutine;
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            obj.destroyed = true;
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }
            var go = (GameObject)obj;
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            go.StopCoroutines();
            go.components.ForEach(part => part.destroyed = true);
            go.transform.Adopt(null);
            objects.Remove(go);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// This is fixed at 0.02 seconds and read-only here, while Unity lets scripts set it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode
    {
        /// <summary>
        /// Escape is the only key defined, so Program's key command accepts no other name; Unity's
        /// KeyCode has many more.
        /// </summary>
        Escape = 27
    }

    public static class Input
    {
        internal static bool pressed, released, buttonDown, buttonUp;
        internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool anyKeyDown => keysDown.Count > 0 || buttonDown;

        /// <summary>
        /// Only the left button, 0, is modelled here, so other buttons always read false, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && buttonDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && buttonUp;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void BeginFrame()
        {
            buttonDown = pressed;
            buttonUp = released;
            pressed = released = false;
            keysDown.Clear();
            keysDown.UnionWith(pending);
            pending.Clear();
        }

        internal static void Reset()
        {
            pending.Clear();
            pressed = released = false;
            BeginFrame();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 800 by 600 here, whereas Unity reports the real window size.
        /// </summary>
        public static int width => 800;
        public static int height => 600;
    }

    public static class Application
    {
        public static bool isPlaying => true;

        /// <summary>
        /// This only sets quitCalled, which stops Program's read loop. Unity would close the
        /// player, and it ignores Quit in the editor.
        /// </summary>
        public static void Quit() => Engine.quitCalled = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    // Nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        // The load happens at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;

        public static void LoadScene(string sceneName)
        {
            int index = Array.FindIndex(Engine.scenes, scene => scene.name == sceneName);
            if (index < 0) Debug.LogError($"Scene '{sceneName}' is not in the build's scene list");
            else LoadScene(index);
        }

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.sceneIndex, name = Engine.scenes[Engine.sceneIndex].name };
    }
}
