// Stand-in for the Unity player loop and its static services (Time, Input, Debug, Application,
// SceneManager). Engine is not a Unity type: it does what the Unity player does with a loaded
// scene. Awake and OnEnable, then Start, then fixed steps of Time.fixedDeltaTime game time, each:
// agents decide, FixedUpdate, physics with its trigger and collision messages, coroutines, Update.
// Game time is paced at Time.timeScale times real time. An exception from a script is written
// out and the loop goes on.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> waitingForStart = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<string, int> failures = new Dictionary<string, int>();
        static bool playing;
        static long steps;
        static readonly Stopwatch clock = new Stopwatch();

        /// <summary>Game time in seconds since the scene started playing.</summary>
        public static double time => steps * (double)Time.fixedDeltaTime;

        /// <summary>Every object of the scene, in the order made.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>Unloads the scene and its state, for a new scene in the same process.</summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            waitingForStart.Clear();
            failures.Clear();
            Physics.Reset();
            Input.ReleaseAll();
            playing = false;
            steps = 0;
            Time.timeScale = 1f;
        }

        /// <summary>Awake and OnEnable for every component, then Start; the first Play does this itself.</summary>
        public static void Begin()
        {
            if (playing) return;
            playing = true;
            var all = Behaviours(false);
            foreach (MonoBehaviour b in all)
            {
                Call(b, "Awake");
                Call(b, "OnEnable");
            }
            foreach (MonoBehaviour b in all) Call(b, "Start");
            clock.Restart();
        }

        internal static void Added(Component component)
        {
            if (component is not MonoBehaviour b) return;
            behaviours.Add(b);
            if (!playing) return;
            Call(b, "Awake");
            Call(b, "OnEnable");
            waitingForStart.Add(b);
        }

        /// <summary>Plays the scene for the given seconds of game time.</summary>
        public static void Play(float seconds)
        {
            Begin();
            long count = (long)Math.Round(seconds / Time.fixedDeltaTime);
            for (long i = 0; i < count; i++) Step();
        }

        static void Step()
        {
            foreach (MonoBehaviour b in waitingForStart.ToArray()) Call(b, "Start");
            waitingForStart.Clear();
            steps++;

            var active = Behaviours(true);
            foreach (MonoBehaviour b in active)
                if (b is Unity.MLAgents.Agent agent) Invoke(agent, "decision", agent.Decide);
            foreach (MonoBehaviour b in active) Call(b, "FixedUpdate");
            Physics.Simulate(Time.fixedDeltaTime);
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && time >= c.resumeAt) c.Resume();
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour b in Behaviours(true)) Call(b, "Update");
            Input.EndStep();

            double ahead = time / Time.timeScale - clock.Elapsed.TotalSeconds;
            if (ahead > 0.002) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }

        /// <summary>OnDestroy for every component, then the count of any script error that repeated.</summary>
        public static void End()
        {
            foreach (MonoBehaviour b in Behaviours(false)) Call(b, "OnDestroy");
            foreach (var failure in failures)
                if (failure.Value > 1) Console.WriteLine($"({failure.Key} happened {failure.Value} times)");
            failures.Clear();
        }

        /// <summary>The scripts in the order they were added, as a scene file lists them.</summary>
        static List<MonoBehaviour> Behaviours(bool activeOnly) =>
            behaviours.FindAll(b => !activeOnly || (b.enabled && b.gameObject.activeInHierarchy));

        internal static void Send(GameObject target, string message, object argument)
        {
            foreach (Component c in target.components.ToArray())
                if (c is MonoBehaviour b) Call(b, message, argument);
        }

        static void Call(MonoBehaviour b, string message, object argument = null)
        {
            MethodInfo method = Find(b.GetType(), message);
            if (method == null) return;
            object[] arguments = method.GetParameters().Length == 0 ? null : new[] { argument };
            Invoke(b, message, () => method.Invoke(b, arguments));
        }

        static MethodInfo Find(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo method)) return method;
            for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return messages[(type, message)] = method;
        }

        /// <summary>Runs a script callback; an exception is written out once per place and counted after.</summary>
        internal static bool Invoke(MonoBehaviour b, string message, Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                string place = e.GetType().Name + " in " + b.GetType().Name + "." + message;
                failures.TryGetValue(place, out int count);
                failures[place] = count + 1;
                if (count == 0) Console.WriteLine(place + ": " + e.Message + Environment.NewLine + e.StackTrace);
                return false;
            }
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>The step, inside FixedUpdate and Update alike.</summary>
        public static float deltaTime => fixedDeltaTime;
        public static float timeSinceLevelLoad => (float)Engine.time;
    }

    public enum KeyCode { A, D, S, W, Space, Escape }

    /// <summary>Keys, buttons and axes are held by the example or a test; a key is "down" on the first step it is held.</summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> pressed = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>Holds a key or button by name (W, Space, Fire1), or sets an axis ("Mouse X=0.5").</summary>
        public static void Hold(string input)
        {
            int equals = input.IndexOf('=');
            if (equals > 0)
                axes[input.Substring(0, equals)] = float.Parse(input.Substring(equals + 1), System.Globalization.CultureInfo.InvariantCulture);
            else if (held.Add(input))
                pressed.Add(input);
        }

        public static void Release(string input)
        {
            held.Remove(input);
            pressed.Remove(input);
            axes.Remove(input);
        }

        internal static void ReleaseAll()
        {
            held.Clear();
            pressed.Clear();
            axes.Clear();
        }

        internal static void EndStep() => pressed.Clear();

        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key.ToString());
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        static string dataPathValue;

        /// <summary>The folder Assets under the current directory, unless set.</summary>
        public static string dataPath
        {
            get => dataPathValue ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            set => dataPathValue = value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>No scene can be loaded here: the request is written out.</summary>
    public static class SceneManager
    {
        public static void LoadSceneAsync(int sceneBuildIndex) => Console.WriteLine("LoadSceneAsync: scene " + sceneBuildIndex);
        public static void LoadSceneAsync(string sceneName) => Console.WriteLine("LoadSceneAsync: " + sceneName);
    }
}
