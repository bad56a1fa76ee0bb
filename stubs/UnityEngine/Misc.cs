// Stand-in for the Unity engine's small services: Debug, Time, Input, Screen, Application, GUI, Random, attributes, audio, colliders, analytics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string line)
        {
            lock (EngineHost.Log) EngineHost.Log.Add(line);
        }
        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Write(Text(message));
        public static void LogError(object message) => Write("ERROR: " + Text(message));
        public static void LogException(Exception exception) => Write("ERROR: " + exception);
    }

    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime => Engine.deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> _next = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> _now = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => _now.Contains(key);
        /// <summary>
        /// GetKeyDown reads the same held-key set as GetKey, so it stays true for as long as the
        /// key is in the set, unlike Unity, where it is true only in the frame the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => _now.Contains(key);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public enum ScreenOrientation
    {
        Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3,
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 720 by 1280 and changes only through orientation or these
        /// fields, unlike Unity, which reports the real window or display size.
        /// </summary>
        internal static int _width = 720, _height = 1280;
        public static int width => _width;
        public static int height => _height;
        static ScreenOrientation _orientation = ScreenOrientation.Portrait;
        // Turning the device to a landscape (or portrait) orientation swaps the sides like a phone does.
        public static ScreenOrientation orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                if ((landscape && _height > _width) || (portrait && _width > _height)) { int w = _width; _width = _height; _height = w; }
            }
        }
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        internal static void ResetDefaults()
        {
            _width = 720; _height = 1280;
            _orientation = ScreenOrientation.Portrait;
            Time.fixedDeltaTime = 0.02f;
            autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }

    public static class Application
    {
        /// <summary>
        /// The platform is a fixed value here, WindowsPlayer by default, unlike Unity, which
        /// reports the platform the game actually runs on.
        /// </summary>
        internal static RuntimePlatform _platform = RuntimePlatform.WindowsPlayer;
        public static RuntimePlatform platform => _platform;
        public static void Quit() => EngineHost.QuitRequested = true;
        public static void LoadLevel(string name) => Engine.LoadLevel(name);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.LoadLevel(name);
    }

    public static class GUI
    {
        internal static readonly List<string> _answers = new List<string>();
        /// <summary>
        /// The stub draws nothing and ignores the position: it returns true only when the caption
        /// is queued in the answer list, and it consumes one queued entry, whereas Unity's button
        /// returns true when the user clicks it.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            int i = _answers.IndexOf(text);
            if (i < 0) return false;
            _answers.RemoveAt(i);
            return true;
        }
    }

    public static class Random
    {
        static System.Random _rng = new System.Random();
        public static int seed { set => _rng = new System.Random(value); }
        public static int Range(int min, int max) => max <= min ? min : _rng.Next(min, max);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    public class GUIText : Behaviour
    {
        public string text = "";
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public AudioClip(string name, float length = 0f) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> Played = new List<AudioClip>();
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        /// <summary>
        /// The volume scale is ignored and no sound plays; the clip is only added to Played, unlike
        /// Unity, which plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { Played.Add(c); }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }
    public class BoxCollider : Collider { }

    public class Collision
    {
        internal Collision(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; internal set; }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string, IDictionary<string, object>)>();
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            // The event is only recorded here, with a copy of its data, and the result is always
            // Ok, unlike Unity Analytics, which sends the event and can report errors.
            Events.Add((customEventName, eventData != null ? new Dictionary<string, object>(eventData) : null));
            return AnalyticsResult.Ok;
        }
    }
}
