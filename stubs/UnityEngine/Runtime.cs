// Stand-in for the Unity engine: the loop it runs, time, input, logging, scenes, and what only a
// renderer, a sound card or a pad would show, kept as state for the host to print.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: one frame is Awake, Start, FixedUpdate with the physics step
    /// and triggers, then Update, then what was destroyed or loaded at its end.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        /// <summary>Every object in the open scene, in the order it was made.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects; } }

        internal static void Send(Component c, string message, object argument = null)
        {
            string key = c.GetType().FullName + "." + message;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
                messages[key] = method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || method.GetParameters().Length != (argument == null ? 0 : 1)) return;
            try
            {
                method.Invoke(c, argument == null ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                // As the engine does, the error is logged and the loop goes on.
                Debug.LogError(e.InnerException);
            }
        }

        static bool Runs(MonoBehaviour b)
        {
            return b.enabled && b.gameObject.activeInHierarchy;
        }

        public static void Frame()
        {
            List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>()
                .Where(b => Application.isPlaying || b.GetType().IsDefined(typeof(ExecuteInEditMode), true)).ToList();
            foreach (MonoBehaviour b in behaviours)
                if (!b.awoken && b.gameObject.activeInHierarchy) { b.awoken = true; Send(b, "Awake"); }
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && b.awoken && Runs(b)) { b.started = true; Send(b, "Start"); }
            if (Application.isPlaying)
            {
                // FixedUpdate and the physics step run exactly once per frame here, whereas Unity
                // runs them zero or more times per frame depending on elapsed time.
                foreach (MonoBehaviour b in behaviours)
                    if (b.started && Runs(b)) Send(b, "FixedUpdate");
                foreach (Rigidbody body in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<Rigidbody>().ToList())
                    body.Step(Time.deltaTime);
                Physics.Triggers();
            }
            foreach (MonoBehaviour b in behaviours)
                if (b.started && Runs(b)) Send(b, "Update");
            Input.EndFrame();
            foreach (GameObject o in toDestroy) Remove(o);
            toDestroy.Clear();
            SceneManagement.SceneManager.EndFrame();
        }

        static void Remove(GameObject o)
        {
            o.destroyed = true;
            objects.Remove(o);
            if (o.transform.parent != null) o.transform.parent.children.Remove(o.transform);
            foreach (Transform child in o.transform.children.ToList()) Remove(child.gameObject);
        }

        internal static void Clear()
        {
            foreach (GameObject o in objects) o.destroyed = true;
            objects.Clear();
        }
    }

    public static class Application
    {
        public static bool isPlaying = true;
        public static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
    }

    public static class Time
    {
        /// <summary>
        /// Fixed here; in Unity, deltaTime in Update is the measured frame time and matches the
        /// fixed step only inside FixedUpdate.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
    }

    public enum KeyCode { Space }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>Set by the host from typed input.</summary>
        public static void SetKey(string name, bool down)
        {
            if (!down) held.Remove(name);
            else if (held.Add(name)) pressed.Add(name);
        }

        public static void SetAxis(string name, float value) { axes[name] = value; }

        public static float GetAxis(string name)
        {
            float value;
            // An axis that was never set reads 0, unlike Unity, which throws an ArgumentException
            // for an axis not defined in its input settings.
            axes.TryGetValue(name, out value);
            return value;
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key.ToString()); }
        public static bool GetKeyDown(string name) { return pressed.Contains(name); }
        internal static void EndFrame() { pressed.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void DrawRay(Vector3 start, Vector3 direction, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying;

        public void Play() { isPlaying = clip != null; }
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10;
        public int emitted;
        public bool isPlaying = true;

        public struct MinMaxCurve { public float constant; }
        public struct EmissionModule { public MinMaxCurve rateOverTime; }

        public EmissionModule emission
        {
            // Each read builds a new struct, so writing rateOverTime on it leaves emissionRate
            // unchanged; in Unity the module writes through to the particle system.
            get { return new EmissionModule { rateOverTime = new MinMaxCurve { constant = emissionRate } }; }
        }

        public void Emit(int count) { emitted += count; }
        public void Stop() { isPlaying = false; }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string active, pending;

        /// <summary>The host registers how a scene is built, as the scene file would hold it.</summary>
        public static void Register(string name, Action build) { scenes[name] = build; }

        /// <summary>The host opens a scene at once, in place of the open one.</summary>
        public static void Open(string name)
        {
            EngineLoop.Clear();
            active = name;
            scenes[name]();
        }

        public static Scene GetActiveScene() { return new Scene { name = active }; }
        public static void LoadScene(string name) { pending = name; }

        internal static void EndFrame()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            Open(name);
        }
    }
}
