// Stand-in for the Unity engine's device side: camera, screen, touch input fed by the host, application,
// PlayerPrefs kept in a file, the log, gizmos and screen capture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor = Color.black;
        public float orthographicSize = 5;

        /// <summary>The enabled camera tagged "MainCamera".</summary>
        public static Camera main => Engine.components.OfType<Camera>()
            .FirstOrDefault(c => c != null && c.enabled && c.CompareTag("MainCamera") && c.gameObject.activeInHierarchy);

        /// <summary>An orthographic ray from the camera's plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float h = orthographicSize * 2, w = h * Screen.width / Screen.height;
            Vector3 origin = transform.position + transform.right * ((pos.x / Screen.width - 0.5f) * w)
                             + transform.up * ((pos.y / Screen.height - 0.5f) * h);
            return new Ray(origin, transform.forward);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size, unlike Unity, where these report the actual window or display.
        /// </summary>
        public const int width = 1080, height = 1920;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Touch? touch;

        /// <summary>
        /// At most one touch, unlike Unity, which reports every finger on the screen.
        /// </summary>
        public static int touchCount => touch.HasValue ? 1 : 0;
        public static Touch[] touches => touch.HasValue ? new[] { touch.Value } : new Touch[0];

        /// <summary>Puts a finger on the screen, or moves the one there.</summary>
        public static void Press(Vector2 position) =>
            touch = new Touch { position = position, phase = touch.HasValue ? TouchPhase.Moved : TouchPhase.Began };

        public static void Lift()
        {
            if (touch is Touch t) touch = new Touch { position = t.position, phase = TouchPhase.Ended };
        }

        internal static void EndFrame()
        {
            if (touch is Touch t)
                touch = t.phase == TouchPhase.Ended ? null : new Touch { position = t.position, phase = TouchPhase.Stationary };
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string persistentDataPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameData");
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting; in Unity, Quit also ends the running player.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>Kept in PlayerPrefs.txt under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values()
        {
            if (values == null || loadedFrom != File)
            {
                loadedFrom = File;
                values = System.IO.File.Exists(File)
                    ? System.IO.File.ReadAllLines(File).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
            }
            return values;
        }

        static void Set(string key, string value)
        {
            Values()[key] = value;
            // Writes the whole file on every change, unlike Unity, which writes PlayerPrefs on
            // Save or at quit.
            Save();
        }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, Values().Select(p => p.Key + "\t" + p.Value));
        }

        public static bool HasKey(string key) => Values().ContainsKey(key);
        public static float GetFloat(string key, float defaultValue = 0) =>
            Values().TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        /// <summary>
        /// Reads any stored number and truncates it, unlike Unity, where a key saved with SetFloat
        /// gives the default from GetInt.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => (int)GetFloat(key, defaultValue);
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void DeleteAll()
        {
            Values().Clear();
            Save();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// <summary>Editor drawing: draws nothing.</summary>
    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class ScreenCapture
    {
        const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";

        /// <summary>Writes a blank picture at persistentDataPath/filename.</summary>
        public static void CaptureScreenshot(string filename)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), Convert.FromBase64String(BlankPng));
        }
    }
}
