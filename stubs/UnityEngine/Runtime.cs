// Stand-in for Unity's runtime services: Time (game time advanced by the loop), Input (set by the host),
// Screen, Application (platform, language, data path), Debug (one line to standard output), SystemInfo,
// LayerMask and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        // Kept in doubles so that 60 frames of 1/60 s make exactly one second.
        internal static double exactTime, exactRealtime;

        public static float time => (float)exactTime;
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup => (float)exactRealtime;
        public static float timeScale = 1;

        internal static void Advance(double dt)
        {
            deltaTime = (float)(dt * timeScale);
            exactTime += dt * timeScale;
            exactRealtime += dt;
        }

        internal static void Reset()
        {
            exactTime = 0;
            exactRealtime = 0;
            deltaTime = 0;
            timeScale = 1;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase { get; internal set; }
    }

    /// <summary>
    /// One pointer (mouse button 0, also reported as touch 0). The host calls <see cref="Press"/>,
    /// <see cref="Move"/> and <see cref="Release"/> between frames; the "down" and "up" states last one frame.
    /// </summary>
    public static class Input
    {
        static bool pressed, down, up, moved;
        static bool nextPressed, nextDown, nextUp, nextMoved;
        static Vector2 nextPosition;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static int touchCount => pressed || up ? 1 : 0;

        public static Touch[] touches => touchCount == 0
            ? new Touch[0]
            : new[] { new Touch { phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : moved ? TouchPhase.Moved : TouchPhase.Stationary } };

        public static void Press(Vector2 position)
        {
            nextPosition = position;
            nextPressed = true;
            nextDown = true;
        }

        public static void Move(Vector2 position)
        {
            nextPosition = position;
            nextMoved = true;
        }

        public static void Release()
        {
            nextPressed = false;
            nextUp = true;
        }

        internal static void BeginFrame()
        {
            mousePosition = nextPosition;
            down = nextDown;
            up = nextUp;
            moved = nextMoved;
            pressed = nextPressed || nextUp && nextDown;
            nextDown = nextUp = nextMoved = false;
        }

        internal static void EndFrame()
        {
            if (up) pressed = false;
        }

        internal static void Reset()
        {
            pressed = down = up = moved = nextPressed = nextDown = nextUp = nextMoved = false;
            mousePosition = Vector3.zero;
            nextPosition = Vector2.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed numbers that the host may overwrite. In Unity they report the real
        /// window or display size.
        /// </summary>
        public static int width = 640;
        public static int height = 1136;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Belarusian = 2,
        English = 10,
        Russian = 30,
        Ukrainian = 37
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>
        /// Defaults to LinuxPlayer whatever machine runs the code, and isEditor is always false.
        /// Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool runInBackground;
        public static string bundleIdentifier = "com.example.game";
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;

        /// <summary>From LANG: ru, uk and be give Russian, Ukrainian and Belarusian; anything else English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var lang = (Environment.GetEnvironmentVariable("LANG") ?? "").ToLowerInvariant();
                if (lang.StartsWith("ru")) return SystemLanguage.Russian;
                if (lang.StartsWith("uk")) return SystemLanguage.Ukrainian;
                if (lang.StartsWith("be")) return SystemLanguage.Belarusian;
                return SystemLanguage.English;
            }
        }

        /// <summary>UNITY_PERSISTENT_DATA_PATH, or a folder under the home directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
                return path;
            }
        }

        /// <summary>
        /// Only logs the address. Unity hands it to the system, which opens it in a browser or
        /// another app.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Debug
    {
        public static readonly List<string> lines = new List<string>();
        public static Action<string> output = Console.WriteLine;

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);

        /// <summary>
        /// Writes the message with a kind prefix and no stack trace, and keeps a rolling buffer.
        /// Once it passes 5000 lines, the oldest 1000 are dropped.
        /// </summary>
        static void Write(string kind, object message)
        {
            var line = kind + (message ?? "Null");
            lock (lines)
            {
                lines.Add(line);
                if (lines.Count > 5000) lines.RemoveRange(0, 1000);
            }
            output?.Invoke(line);
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Gives eight hex digits hashed from the machine name. On .NET Core and later, string hash
        /// codes vary per process, so this value can change between runs, unlike Unity's
        /// identifier, which stays fixed for a device.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName.GetHashCode().ToString("x8");
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "money" };

        public static int NameToLayer(string name) => Array.IndexOf(names, name);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }
}
