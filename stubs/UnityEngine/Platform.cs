// Stand-in for the Unity engine's platform, input, log, preferences and JSON classes. The host sets
// the platform, the data path, the pointer and whether it is over a control.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

    public enum ScreenOrientation { Portrait, LandscapeLeft, AutoRotation }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        public static string persistentDataPath;

        public static bool isMobilePlatform
        {
            get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
        }

        /// <summary>
        /// Only prints the address, while Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    public static class Screen
    {
        public static ScreenOrientation orientation;
    }

    public static class SystemInfo
    {
        public static int maxTextureSize = 8192;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }

        public static void LogWarning(object message) { Console.Error.WriteLine(message); }

        public static void LogError(object message) { Console.Error.WriteLine(message); }

        public static void LogFormat(string format, params object[] args) { Console.Error.WriteLine(format, args); }
    }

    public static class Input
    {
        private static bool sDown, sUp;
        public static Vector3 mousePosition;

        /// <summary>
        /// The button number is ignored, so every button reads the same, while Unity tracks each
        /// button apart.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return sDown; }

        public static bool GetMouseButtonUp(int button) { return sUp; }

        // The host presses or releases the button for the next frame.
        public static void Set(bool down, bool up, Vector3 position)
        {
            sDown = down;
            sUp = up;
            mousePosition = position;
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero = new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets() { }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }); }
    }

    // Ints kept as key=value lines in persistentDataPath/playerprefs.txt.
    public static class PlayerPrefs
    {
        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            string file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
            foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
            {
                string[] pair = line.Split('=');
                if (pair.Length == 2 && pair[0].Trim() == key)
                {
                    return int.Parse(pair[1]);
                }
            }
            return defaultValue;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        public bool pointerOverGameObject;

        public bool IsPointerOverGameObject() { return pointerOverGameObject; }

        /// <summary>
        /// The pointer id is ignored here, while Unity asks about that pointer only.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverGameObject; }
    }
}
