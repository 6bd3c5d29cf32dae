// Stand-in for the Unity engine's Application, SystemInfo, Screen and PlayerPrefs: paths beside the program, a fixed screen, prefs in one file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, IPhonePlayer, Android }

    public static class Application
    {
        /// <summary>Where PlayerPrefs and the game's own files go: StubEngine.PersistentDataPath, a host setting.</summary>
        public static string persistentDataPath { get { return StubEngine.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
        /// <summary>
        /// Always "1.0.0" here; Unity returns the version set for the build in its player settings.
        /// </summary>
        public static string version { get { return "1.0.0"; } }
        public static RuntimePlatform platform
        {
            // Only the three desktop values come back, so IPhonePlayer and Android are never
            // returned; Unity reports the platform actually running.
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }
    }

    public static class SystemInfo
    {
        /// <summary>A stable id kept in the persistent folder (made on first use).</summary>
        public static string deviceUniqueIdentifier
        {
            // A random id saved in the DeviceId file, so deleting that file or changing the
            // persistent path gives a new one; Unity derives it from the device instead.
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "DeviceId");
                if (File.Exists(file)) return File.ReadAllText(file).Trim();
                Directory.CreateDirectory(Application.persistentDataPath);
                string id = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, id);
                return id;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at a 1080 by 1920 portrait screen; Unity reports the real screen's size in pixels.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    /// <summary>All keys in one file (PlayerPrefs.json) under Application.persistentDataPath: loaded at first use, written on Save and at quit.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> s_Values;
        static string s_File;

        static Dictionary<string, string[]> Values
        {
            get
            {
                string file = FilePath();
                if (s_Values == null || s_File != file)
                {
                    s_File = file;
                    s_Values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)) : new Dictionary<string, string[]>();
                }
                return s_Values;
            }
        }

        static string FilePath() { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }

        static string Get(string key, string type)
        {
            string[] v;
            return Values.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, "s") ?? defaultValue; }
        public static void SetString(string key, string value) { Values[key] = new[] { "s", value ?? "" }; }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            if (s_Values == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            string file = FilePath();
            File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(s_Values));
            File.Move(file + ".tmp", file, true);
        }
    }
}
