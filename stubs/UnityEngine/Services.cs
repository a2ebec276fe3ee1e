// Stand-in for the Unity engine's services: Time, KeyCode, Input, PlayerPrefs (kept in a file), Debug, Screen, SleepTimeout,
// Application, and the attributes that the scripts carry (written for this project).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        private const float DefaultFixedDeltaTime = 0.02f;
        internal static bool inFixedStep;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = DefaultFixedDeltaTime;
        public static int frameCount { get; private set; }
        public static double timeAsDouble { get; private set; }
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : Engine.FrameTime * timeScale;

        internal static void BeginFrame()
        {
            frameCount++;
            timeAsDouble += Engine.FrameTime * timeScale;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            fixedDeltaTime = DefaultFixedDeltaTime;
        }
    }

    /// <summary>
    /// Holds only three keys, numbered 0, 1 and 2; Unity's KeyCode has many more keys and gives
    /// these ones other numbers, so casts to and from int differ.
    /// </summary>
    public enum KeyCode
    {
        Space, A, R
    }

    /// <summary>The host sets the pointer and keys; the edges last one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        private static bool _mouseDown, _mouseUp;
        internal static bool mousePressed;

        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        /// <summary>
        /// Only button 0 is tracked, so the right and middle buttons always read false here, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;
        public static bool GetMouseButton(int button) => button == 0 && mousePressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && _mouseUp;

        public static void PressKey(KeyCode key) => KeysDown.Add(key);

        public static void SetMouseButton(bool pressed)
        {
            if (pressed == mousePressed) return;
            mousePressed = pressed;
            if (pressed) _mouseDown = true;
            else _mouseUp = true;
        }

        internal static void EndFrame()
        {
            KeysDown.Clear();
            _mouseDown = _mouseUp = false;
        }
    }

    /// <summary>
    /// Holds ints only, kept as key=value lines in a text file resolved against the current working
    /// directory; Unity stores PlayerPrefs in platform storage and also offers floats and strings.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";

        private static Dictionary<string, int> Load() => File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Load().TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            var values = Load();
            values[key] = value;
            File.WriteAllLines(FileName, values.Select(p => $"{p.Key}={p.Value}"));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine($"Error: {message}");
        public static void LogException(Exception exception) => Console.WriteLine($"Exception: {exception}");
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}
