// Stand-in for the engine's value types and services (Vector3, Color, Mathf, Time, Application,
// Input, PlayerPrefs, Resources, rendering, audio, scene management, analytics), backed by the
// headless engine in Engine.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Headless;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f); } }

        /// <summary>Equal when every channel differs by a negligible amount, as the engine compares colours.</summary>
        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }

        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object other) { return other is Color c && this == c; }
        public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
    }

    public static class Random
    {
        static readonly System.Random s_random = new System.Random();

        /// <summary>A whole number from min up to, not including, max (min when the range is empty).</summary>
        public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
    }

    public static class Time
    {
        /// <summary>Frames run at the target frame rate (30 before a script sets one).</summary>
        public static float deltaTime { get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); } }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, Android, IPhonePlayer, WebGLPlayer }

    public static class Application
    {
        /// <summary>Chosen by the host.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>Chosen by the host; PlayerPrefs keep their file here.</summary>
        public static string persistentDataPath { get; set; } = Path.GetTempPath();
        public static int targetFrameRate { get; set; } = -1;

        internal static void Reset() { targetFrameRate = -1; }

        public static void OpenURL(string url) { Engine.Print("url: " + url); }

        public static void Quit()
        {
            Engine.QuitRequested = true;
            Engine.Print("quit");
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print("log: " + message); }
    }

    /// <summary>Kept in PlayerPrefs.txt under persistentDataPath, one escaped key and value a line.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Reset() { s_values = null; }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath).Where(l => l.Contains('\t')))
                        {
                            string[] parts = line.Split('\t');
                            s_values[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
                        }
                    }
                }
                return s_values;
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class Resources
    {
        /// <summary>Builds the prefab the host registered under this path, outside any scene.</summary>
        public static T Load<T>(string path) where T : Object { return (T)(Object)Engine.LoadPrefab(path); }
    }

    public enum KeyCode { None, Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    /// <summary>The mouse and keys the host presses; there is no touch screen, so no touches.</summary>
    public static class Input
    {
        /// <summary>
        /// Only the left button (0) is simulated, so buttons 1 and 2 always read false, unlike
        /// Unity, where they report the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.MouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.MouseUp; }
        public static bool GetKeyDown(KeyCode key) { return Engine.KeyDown == key; }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException(nameof(index), "No touch is down"); }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;

        public static Camera main
        {
            // The first active object with a Camera wins, whether or not that camera is enabled or
            // tagged MainCamera, unlike Unity, which returns the first enabled camera tagged
            // MainCamera and null when there is none.
            get { return Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        public float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>Plays silently: time runs while playing and goes back to 0 when the clip ends.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public int priority = 128;
        public float time;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0f;
            isPlaying = clip != null;
            if (clip != null) Engine.Print("sound: " + clip.name);
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying) return;
            time += deltaTime;
            if (time >= clip.length) Stop();
        }
    }
}

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        /// <summary>A headless engine shows no splash screen of its own.</summary>
        public static bool isFinished { get { return true; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>Prints the event; nothing is sent anywhere.</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = string.Join(", ", eventData.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            Engine.Print("analytics: " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}
