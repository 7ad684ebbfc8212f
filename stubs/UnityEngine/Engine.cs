// A plain stand-in for the Unity engine: the player loop on simulated time, input and logging.
// Engine is the host's side, used by the example and the tests to run frames and feed input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string methodName, double time)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static int frameCount;
        private static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static bool pendingMouse;
        private static float pendingMouseX;
        private static float pendingMouseY;

        /// <summary>
        /// Runs one frame as Unity does: Awake for behaviours added since, Start before a
        /// behaviour's first Update, Update, due Invokes and coroutines, then LateUpdate.
        /// </summary>
        public static void RunFrame()
        {
            frameCount++;
            Time.Advance();
            Input.keysDown = pendingKeys;
            Input.mouseButton = pendingMouse;
            Input.mouseX = pendingMouseX;
            Input.mouseY = pendingMouseY;
            pendingKeys = new HashSet<KeyCode>();
            pendingMouse = false;
            pendingMouseX = pendingMouseY = 0;

            foreach (Behaviour behaviour in Live<Behaviour>().Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                behaviour.RunAwake();
            }
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().Where(b => b.awoken && !b.started && b.enabled))
            {
                behaviour.started = true;
                behaviour.Message("Start");
            }
            Send("Update");
            foreach (var invoke in invokes.Where(i => i.time <= Time.gameTime + 1e-4).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.owner.destroyed)
                    invoke.owner.Message(invoke.methodName);
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                    coroutine.done = true;
                else if (!coroutine.done && coroutine.Ready())
                    coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);
            Send("LateUpdate");
        }

        /// <summary>Runs frames until the given game seconds have passed.</summary>
        public static void RunSeconds(float seconds)
        {
            for (int frames = (int)Math.Round(seconds / Time.frameTime); frames > 0; frames--)
                RunFrame();
        }

        /// <summary>The key is down during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        /// <summary>The left mouse button is held during the next frame, moved by the given axes.</summary>
        public static void HoldMouse(float mouseX, float mouseY)
        {
            pendingMouse = true;
            pendingMouseX = mouseX;
            pendingMouseY = mouseY;
        }

        /// <summary>Destroys every object and resets time, as a restart of the program does.</summary>
        public static void Clear()
        {
            foreach (GameObject gameObject in objects.Where(o => o.transform.parent == null).ToList())
                Object.DestroyImmediate(gameObject);
            coroutines.Clear();
            invokes.Clear();
            frameCount = 0;
            Time.Reset();
            RenderSettings.skybox = null;
            PlayerPrefs.Unload();
        }

        private static List<T> Live<T>() where T : Behaviour
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (behaviour.started && behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                    behaviour.Message(message);
            }
        }
    }

    public static class Time
    {
        internal const float frameTime = 1f / 30f;
        internal static double gameTime;
        internal static double unscaledGameTime;

        public static float timeScale = 1f;
        /// <summary>
        /// deltaTime is always one thirtieth of a second times timeScale in this stub, unlike
        /// Unity, where it measures how long the last frame really took.
        /// </summary>
        public static float deltaTime { get { return frameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return frameTime; } }
        public static float time { get { return (float)gameTime; } }
        public static float unscaledTime { get { return (float)unscaledGameTime; } }

        internal static void Advance()
        {
            gameTime += deltaTime;
            unscaledGameTime += frameTime;
        }

        internal static void Reset()
        {
            gameTime = unscaledGameTime = 0;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        F1 = 282
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool mouseButton;
        internal static float mouseX;
        internal static float mouseY;

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is reported in this stub, while Unity also reports the right and
            // middle buttons.
            return button == 0 && mouseButton;
        }

        public static float GetAxis(string axisName)
        {
            // An axis other than Mouse X or Mouse Y gives 0 in this stub, whereas Unity throws an
            // ArgumentException for an axis that is not set up.
            return axisName == "Mouse X" ? mouseX : axisName == "Mouse Y" ? mouseY : 0f;
        }
    }

    /// <summary>Logs go to standard error, so standard output stays the screen.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }
}
