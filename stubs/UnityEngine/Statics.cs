// Stand-in for Unity's static services: Time, Application, Debug, PlayerPrefs, Screen, Display, Cursor,
// QualitySettings, SceneManager and Scene. The data folder and the saved-data folder are settings:
// the environment variables GAME_DATA_PATH and GAME_PERSISTENT_PATH.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static double scaled, unscaled;
        public static float timeScale = 1f;
        public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        public static float time { get { return (float)scaled; } }
        public static float unscaledTime { get { return (float)unscaled; } }
        /// <summary>
        /// Unlike Unity, where this reads the real clock and moves within a frame, it is the sum of
        /// unscaled frame times and only grows when EndFrame runs, so it always equals
        /// unscaledTime.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaled; } }
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get { return (int)Engine.FrameCount; } }
        internal static void EndFrame() { scaled += deltaTime; unscaled += unscaledDeltaTime; }
        internal static void Reset() { scaled = unscaled = 0; timeScale = 1f; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    public static class Application
    {
        /// <summary>
        /// Always false here, where Unity reports true when the game runs inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate = -1;
        public static string dataPath { get { return Setting("GAME_DATA_PATH", FindData()); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string persistentDataPath
        {
            get
            {
                string p = Setting("GAME_PERSISTENT_PATH", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-standin"));
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string loadedLevelName { get { return Engine.ActiveSceneName; } }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadSceneAsync(name); }
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
        /// <summary>
        /// Only logs the address, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

        static string Setting(string name, string fallback) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? fallback : v; }
        static string FindData()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "data", "Scenes"))) return Path.Combine(dir.FullName, "data");
            return Path.Combine(Directory.GetCurrentDirectory(), "data");
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        internal static void Reload() { values = null; }
        /// <summary>
        /// Every Set writes the whole file at once, whereas Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); Save(); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int v) { Set(key, v); }
        public static void SetFloat(string key, float v) { Set(key, v); }
        public static void SetString(string key, string v) { Set(key, v); }
        public static int GetInt(string key, int def = 0) { return Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : def; }
        public static float GetFloat(string key, float def = 0) { return Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : def; }
        public static string GetString(string key, string def = "") { return Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def; }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true })); }
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static bool fullScreen = true;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        /// <summary>
        /// A fixed list of three modes at 60 Hz, where Unity lists the modes the monitor supports;
        /// currentResolution likewise always reports 60 Hz.
        /// </summary>
        public static Resolution[] resolutions { get { return new[] { new Resolution { width = 1024, height = 768, refreshRate = 60 }, new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } }; } }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; Debug.Log("Screen " + w + "x" + h + (full ? " fullscreen" : " windowed")); }
    }

    public class Display
    {
        /// <summary>
        /// Always two displays of 1920 by 1080, where Unity reports the monitors actually
        /// connected.
        /// </summary>
        public static Display[] displays = { new Display(), new Display() };
        public int systemWidth { get { return 1920; } }
        public int systemHeight { get { return 1080; } }
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { Debug.Log("Cursor " + (texture == null ? "system" : texture.name)); }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default" };
        public static int NameToID(string name) { if (!names.Contains(name)) names.Add(name); return names.IndexOf(name); }
        public static string IDToName(int id) { return id >= 0 && id < names.Count ? names[id] : ""; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName; } }
        public bool isLoaded { get { return Engine.ActiveSceneName == sceneName; } }
        public GameObject[] GetRootGameObjects() { string n = sceneName; return Engine.Roots.Where(r => r.scene.name == n).ToArray(); }
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.QueueLoad(sceneName); }
        public static void LoadScene(string sceneName) { Engine.QueueLoad(sceneName); }
        public static Scene GetActiveScene() { return new Scene(Engine.ActiveSceneName); }
    }
}
