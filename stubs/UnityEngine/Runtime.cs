// Stand-in for the Unity engine (UnityEngine): application, prefs, time, input, maths and GUI types,
// written from the calls of the scripts in src/. Not the maker's code. There is no renderer, audio or
// scene file here: screenshots are blank images, GUI calls keep their texts, scenes are built in code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum KeyCode { Escape, Space }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android }

    public static class Application
    {
        static readonly byte[] BlankPng = { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0, 31, 21, 196, 137, 0, 0, 0, 11, 73, 68, 65, 84, 120, 156, 99, 96, 0, 2, 0, 0, 5, 0, 1, 122, 94, 171, 63, 0, 0, 0, 0, 73, 69, 78, 68, 174, 66, 96, 130 };

        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
        public static string loadedLevelName { get; internal set; } = string.Empty;
        public static bool isLoadingLevel { get { return Engine.pendingLoads.Count > 0; } }

        /// <summary>The load completes at the end of the frame; null for a scene that is not registered.</summary>
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name); }

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static string dataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Data")).FullName; }
        }

        public static void Quit() { Environment.Exit(0); }

        /// <summary>No renderer here: a blank 1x1 image stands for the screen.</summary>
        public static void CaptureScreenshot(string path) { File.WriteAllBytes(path, BlankPng); }
    }

    /// <summary>Kept in memory; Save writes them to a file under dataPath that the next start reads.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> prefs;
        static string file { get { return Path.Combine(Application.dataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null)
                    prefs = !File.Exists(file) ? new Dictionary<string, string>() : File.ReadAllLines(file).Select(l => l.Split('\t'))
                        .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
                return prefs;
            }
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static string GetString(string key) { return HasKey(key) ? Prefs[key] : string.Empty; }
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static int GetInt(string key, int defaultValue) { return HasKey(key) ? int.Parse(Prefs[key]) : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }

        public static void Save()
        {
            File.WriteAllLines(file, Prefs.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>Keys that the host presses through Engine.</summary>
    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Mathf
    {
        public static float Round(float f) { return (float)Math.Round(f); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        }

        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>No renderer here: the texts drawn in the last frame are kept for the host to read.</summary>
    public static class GUI
    {
        public static readonly List<string> drawn = new List<string>();

        public static bool Button(Rect position, string text)
        {
            drawn.Add(text);
            return false;
        }
    }

    public class Texture2D : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
