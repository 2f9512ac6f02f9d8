// Part of the stand-in for the Unity engine: Time, Debug, Application and PlayerPrefs (a file in the persistent data path).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.DeltaTime;
        public static float time => (float)Engine.Now;
        /// <summary>
        /// Equals Time.time here; Unity advances fixedTime in fixed physics steps.
        /// </summary>
        public static float fixedTime => (float)Engine.Now;
    }

    public static class Debug
    {
        public static void Log(object message, Object context = null) => Engine.Log(message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context = null) => Engine.Log("Warning: " + message);
        public static void LogError(object message, Object context = null) => Engine.Log("Error: " + message);
    }

    public static class Application
    {
        /// <summary>
        /// A fixed string here; Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.8.0";
        public static string persistentDataPath => Engine.PersistentDataPath;

        public static void Quit() => Engine.QuitRequested = true;

        public static void OpenURL(string url)
        {
            Engine.OpenedUrls.Add(url);
            Engine.Log("Open URL: " + url);
        }
    }

    // Lines "i|f <tab> key <tab> value" in playerprefs.txt, rewritten on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;

        internal static void Reset() => data = null;

        static string FilePath => Path.Combine(Engine.PersistentDataPath, "playerprefs.txt");

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null)
                    return data;
                data = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string[] p in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                        data[p[1]] = p[0] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)int.Parse(p[2], CultureInfo.InvariantCulture);
                return data;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Engine.PersistentDataPath);
            File.WriteAllLines(FilePath, Data.Select(p => (p.Value is float ? "f\t" : "i\t") + p.Key + "\t" + ((System.IFormattable)p.Value).ToString(null, CultureInfo.InvariantCulture)));
        }

        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        /// <summary>
        /// Rewrites the whole file on every change, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Data[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Data[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Data.Clear();
            Save();
        }
    }
}
