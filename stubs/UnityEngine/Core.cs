// Stand-in for Unity's core services: Time, Debug, Application, PlayerPrefs (a file),
// QualitySettings, Shader globals, the yield instructions and the legacy Input manager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Fixed at 0.02 seconds here; in Unity that is the default and scripts may set it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            time = unscaledTime = deltaTime = 0f;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString(), LogType.Log);
        /// <summary>
        /// Listeners of logMessageReceived get the "Error: " prefix too, which Unity does not add
        /// to the message.
        /// </summary>
        public static void LogError(object message) => Write("Error: " + message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, LogType.Exception);

        private static void Write(string message, LogType type)
        {
            Console.WriteLine(message);
            Application.RaiseLog(message, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        internal static void RaiseLog(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);

        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>Saved in a text file: PLAYERPREFS_PATH, else playerprefs.txt in the working folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_Values;

        private static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.txt";

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = File.Exists(Path)
                        ? File.ReadAllLines(Path).Select(l => l.Split('\t', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return s_Values;
            }
        }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            // Each set rewrites the whole file at once, where Unity holds changes until
            // PlayerPrefs.Save or quitting.
            File.WriteAllLines(Path, Values.Select(p => p.Key + "\t" + p.Value));
        }

        private static string Get(string key) => Values.TryGetValue(key, out string v) ? v : null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        public static string GetString(string key) => Get(key) ?? "";

        public static void DeleteAll()
        {
            s_Values = new Dictionary<string, string>();
            File.Delete(Path);
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public class Shader : Object
    {
        private static readonly List<string> s_Ids = new List<string>();
        private static readonly Dictionary<int, float> s_Globals = new Dictionary<int, float>();

        /// <summary>
        /// Any name yields a new Shader here; Unity returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!s_Ids.Contains(name))
            {
                s_Ids.Add(name);
            }
            return s_Ids.IndexOf(name);
        }

        public static void SetGlobalFloat(int nameID, float value) => s_Globals[nameID] = value;
        public static float GetGlobalFloat(string name) => s_Globals.TryGetValue(PropertyToID(name), out float v) ? v : 0f;

        internal static void Reset() => s_Globals.Clear();
    }

    public class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float m_Seconds;
        public WaitForSecondsRealtime(float time) => m_Seconds = time;
    }

    public class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        /// <summary>True once the operation ended; a coroutine yielding it resumes then.</summary>
        internal virtual bool Poll() => true;
    }

    public enum KeyCode { Space, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, A, D, W, S, Q }

    /// <summary>The legacy input manager, read from the same keyboard as the Input System.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Keyboard.current.WentDown(Enum.Parse<Key>(key.ToString()));

        /// <summary>
        /// No smoothing: the value jumps to -1, 0 or 1, and any name but "Horizontal" reads the
        /// vertical keys, where Unity eases toward the target and throws for an axis that is not
        /// set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            Keyboard k = Keyboard.current;
            return axisName == "Horizontal"
                ? Axis(k, Key.RightArrow, Key.D) - Axis(k, Key.LeftArrow, Key.A)
                : Axis(k, Key.UpArrow, Key.W) - Axis(k, Key.DownArrow, Key.S);
        }

        private static float Axis(Keyboard k, Key a, Key b) => k.IsPressed(a) || k.IsPressed(b) ? 1f : 0f;
    }
}
