// Stand-in for Unity's value types and runtime services (UnityEngine, UnityEngine.SceneManagement,
// UnityEngine.Audio): headless, no device behind them. Not Unity: only what src/ and host/ call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float k) => new Vector2(a.x * k, a.y * k);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    // Holds the Euler angles alone: the scripts only set and tween rotations.
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Round(float f) => MathF.Round(f, MidpointRounding.ToEven);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    // Game time moves in fixed frames of 1/60 s.
    public static class Time
    {
        public static float deltaTime => Engine.dt;
        public static float time => (float)Engine.now;
    }

    public enum KeyCode { None, Escape, R }

    // Set by the host for each frame.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        internal static bool mouseDown;
        internal static Vector3 pointer;
        public static Vector3 mousePosition => pointer;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        /// <summary>
        /// Only button 0 can report a press here, while Unity reports each mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080 here, while Unity reports the size of the actual
        /// window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }

    // Kept in a plain file of key=value lines beside the program.
    public static class PlayerPrefs
    {
        internal static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        internal static Dictionary<string, float> values;

        static Dictionary<string, float> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture))
            : new Dictionary<string, float>();

        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Changes stay in memory until Save, while Unity also writes them to disk when the
        /// application quits.
        /// </summary>
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void Save() => File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class AudioClip : Object { }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Any Camera is found here with no tag check, while Unity's Camera.main takes the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.Find<Camera>(false);

        // A plain linear mapping: 100 pixels a unit, the camera's position at the screen's centre.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(Screen.width / 2 + (position.x - c.x) * 100, Screen.height / 2 + (position.y - c.y) * 100, position.z - c.z);
        }
    }

    // Screen-space canvases: world positions under a canvas are screen pixels.
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// cam and the rect's pivot, rotation and scale are ignored here, and the result is always
        /// true. Unity projects through the camera onto the rect's plane and returns false when it
        /// misses that plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }

    // Records the triggers set; there is no animation.
    public sealed class Animator : Behaviour
    {
        internal readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
        /// <summary>
        /// This does nothing here, so a recorded trigger stays in triggers, while Unity's
        /// ResetTrigger clears a trigger that was set but not yet consumed.
        /// </summary>
        public void ResetTrigger(string name) { }
    }

    // Records what it plays; there is no sound device.
    public sealed class AudioSource : Behaviour
    {
        public float volume = 1, pitch = 1, time;
        public AudioClip clip;
        internal bool playing;
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }
}

// Holds what AudioEntry.cs's using directive names; nothing in it is called.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // Loads at the end of the frame: the old scene is destroyed and the named one is built.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pending = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.scene };
    }
}
