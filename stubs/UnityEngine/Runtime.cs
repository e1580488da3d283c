// Stand-in for the Unity engine (plain .NET, nothing is drawn): Time, Input, Random, Application, PlayerPrefs, Debug,
// LayerMask, GUILayout and the java.util.Locale bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time, s_DeltaTime, s_Real, s_FixedTime;
        internal static int s_FrameCount;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float realtimeSinceStartup { get { return s_Real; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            s_Time = s_DeltaTime = s_Real = s_FixedTime = 0f;
            s_FrameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static bool s_Down, s_Up, s_NextDown, s_NextUp;
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_NextKeys = new HashSet<KeyCode>();
        internal static Vector3 s_MousePosition;

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        /// <summary>
        /// Only button 0 ever reports a press or release here; Unity reports the other mouse
        /// buttons as well.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
        public static bool GetKeyUp(KeyCode key) { return s_Keys.Contains(key); }

        internal static void BeginFrame()
        {
            s_Down = s_NextDown;
            s_Up = s_NextUp;
            s_NextDown = s_NextUp = false;
            s_Keys.Clear();
            s_Keys.UnionWith(s_NextKeys);
            s_NextKeys.Clear();
        }

        internal static void EndFrame()
        {
            s_Down = s_Up = false;
            s_Keys.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            s_NextDown = s_NextUp = false;
            s_NextKeys.Clear();
            s_MousePosition = Vector3.zero;
        }
    }

    public static class Random
    {
        /// <summary>
        /// It is seeded with 0, so every run draws the same sequence, unlike Unity, which seeds its
        /// generator differently at startup.
        /// </summary>
        internal static System.Random s_Random = new System.Random(0);

        public static float value { get { return (float)(s_Random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1)); } }
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
    }

    public static class Application
    {
        internal static string s_LoadedLevelName = "";
        internal static string s_PersistentDataPath;

        public static string loadedLevelName { get { return s_LoadedLevelName; } }

        /// <summary>
        /// Each process gets a new temporary folder, whereas Unity gives each application one fixed
        /// folder, so values saved through PlayerPrefs do not carry over from one run to the next.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                    s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "engine-standin-" + Environment.ProcessId + "-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
        }

        public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
        public static void LoadLevel(string name)
        {
            Host.LoadedLevels.Add(name);
            StandInScene.s_PendingLevel = name;
        }
    }

    // Kept as JSON in a file under persistentDataPath, written on each change; int, float and string are kept apart.
    public static class PlayerPrefs
    {
        private sealed class Entry
        {
            public string Type { get; set; }
            public string Value { get; set; }
        }

        // Read from the file on first use; Forget() when persistentDataPath changes.
        private static Dictionary<string, Entry> s_Data;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, Entry> Data
        {
            get
            {
                string file = FilePath;
                if (s_Data == null)
                {
                    s_Data = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(file))
                        : new Dictionary<string, Entry>();
                }
                return s_Data;
            }
        }

        internal static void Forget() { s_Data = null; }

        private static string Get(string key, string type)
        {
            Entry e;
            return Data.TryGetValue(key, out e) && e.Type == type ? e.Value : null;
        }

        private static void Set(string key, string type, string value)
        {
            Data[key] = new Entry { Type = type, Value = value };
            Save();
        }

        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, "float");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
    }

    public static class Debug
    {
        /// <summary>
        /// This is always false, whereas Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void LogError(object message) { Error(message?.ToString()); }
        public static void LogException(Exception exception) { Error(exception.ToString()); }
        public static void LogException(Exception exception, Object context) { Error(exception.ToString()); }

        private static void Error(string text)
        {
            Host.Errors.Add(text);
            Console.Error.WriteLine("Error: " + (text ?? "Null"));
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// A fixed table stands in for the project's layer settings; a name not in it gives -1, as
        /// in Unity.
        /// </summary>
        private static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Gui" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }
    }

    public static class GUILayout
    {
        internal static readonly HashSet<string> s_Clicks = new HashSet<string>(), s_NextClicks = new HashSet<string>();
        private static int s_Depth;

        public static void Label(string text) { Host.GuiLabels.Add(text); }
        public static bool Button(string text)
        {
            return s_Clicks.Contains(text);
        }
        public static void BeginHorizontal() { s_Depth++; }
        public static void EndHorizontal()
        {
            if (--s_Depth < 0)
            {
                s_Depth = 0;
                Debug.LogError("GUILayout: EndHorizontal without BeginHorizontal");
            }
        }

        internal static void BeginFrame()
        {
            s_Clicks.Clear();
            s_Clicks.UnionWith(s_NextClicks);
            s_NextClicks.Clear();
            Host.GuiLabels.Clear();
            s_Depth = 0;
        }
    }

    public enum SystemLanguage
    {
        Dutch, English, French, German, Italian, Portuguese, Russian, Spanish, Swedish, Unknown
    }

    // Only java.util.Locale is bridged: getDefault, US and getDisplayLanguage, answered from the machine's UI culture.
    public class AndroidJavaObject
    {
        internal readonly CultureInfo m_Locale;

        internal AndroidJavaObject(CultureInfo locale) { m_Locale = locale; }

        /// <summary>
        /// Arguments are ignored and the name is always English, whereas Java's getDisplayLanguage
        /// names the language in the locale passed to it, or in the default locale when there is
        /// none.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            if (m_Locale != null && methodName == "getDisplayLanguage")
                return (T)(object)DisplayLanguage(m_Locale);
            throw NotBridged(methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (this is AndroidJavaClass && methodName == "getDefault")
                return (T)(object)new AndroidJavaObject(CultureInfo.CurrentUICulture);
            throw NotBridged(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (this is AndroidJavaClass && fieldName == "US")
                return (T)(object)new AndroidJavaObject(CultureInfo.GetCultureInfo("en-US"));
            throw NotBridged(fieldName);
        }

        private static NotSupportedException NotBridged(string member)
        {
            return new NotSupportedException("AndroidJavaObject." + member + " is not bridged off the device");
        }

        // The English name of the culture's language, without the country: "German" for de-AT.
        private static string DisplayLanguage(CultureInfo c)
        {
            while (!c.IsNeutralCulture && !ReferenceEquals(c.Parent, c) && c.Parent.Name != "")
                c = c.Parent;
            string name = c.EnglishName;
            int cut = name.IndexOf(" (", StringComparison.Ordinal);
            if (cut > 0)
                name = name.Substring(0, cut);
            return c.Name == "" || name.StartsWith("Invariant") ? "English" : name;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(null)
        {
            if (className.Replace('/', '.') != "java.util.Locale")
                throw new NotSupportedException("AndroidJavaClass " + className + " is not bridged off the device");
        }
    }
}
