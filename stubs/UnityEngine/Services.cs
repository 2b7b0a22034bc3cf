// Stand-in for the Unity engine (not Unity): scenes, Application, Debug, Time, Screen, PlayerPrefs (a file under
// persistentDataPath), Input fed by the host, Camera, Cursor, GUIUtility's copy buffer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        internal int handle;
        internal Scene(string name, int buildIndex, int handle) { this.name = name; this.buildIndex = buildIndex; this.handle = handle; }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => Engine.activeScene;
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName, -1);
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(null, sceneBuildIndex);
        /// <summary>
        /// LoadSceneMode.Single is always reported, since no loading call here takes a mode, unlike
        /// Unity's LoadScene overloads that accept LoadSceneMode.
        /// </summary>
        internal static void RaiseLoaded(Scene s) => sceneLoaded?.Invoke(s, LoadSceneMode.Single);
        internal static void Clear() => sceneLoaded = null;
    }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, WebGLPlayer, Android, IPhonePlayer, WindowsEditor, OSXEditor, LinuxEditor }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        static string dataPath;
        /// <summary>The folder for PlayerPrefs and the app's files; the host may move it (a setting).</summary>
        public static string persistentDataPath
        {
            get { if (dataPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "UniNote"); return dataPath; }
            set { dataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Load(); }
        }
        public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; } }
        public static string version = "1.0.0";
        /// <summary>
        /// This is fixed as LinuxPlayer, while Unity reports the platform it actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>Set by Quit; the host stops its loop.</summary>
        public static bool quitRequested;
        public static void Quit()
        {
            quitRequested = true;
            foreach (GameObject go in Engine.AllObjects(false).ToArray()) Engine.Call(go, "OnApplicationQuit");
        }
        /// <summary>
        /// The URL is only logged and no browser is opened, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        internal static void Log(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);
    }

    public static class Debug
    {
        /// <summary>Whether Debug.Log lines are printed to the console (errors always are); else they go to Player.log in the
        /// persistent data folder, as a built player's log.</summary>
        public static bool printLogs = true;
        static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            if (printLogs || type != LogType.Log) Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            else File.AppendAllText(Path.Combine(Application.persistentDataPath, "Player.log"), text + Environment.NewLine);
            Application.Log(text, "", type);
        }
        public static void Log(object message) => Write(message, LogType.Log);
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogError(object message, Object context) => Write(message, LogType.Error);
        public static void LogException(Exception e)
        {
            Console.Error.WriteLine("Exception: " + e);
            Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
        }
    }

    public static class Time
    {
        public static float time => Engine.time;
        public static float deltaTime => Engine.deltaTime * timeScale;
        public static float timeScale = 1f;
        public static int frameCount => Engine.frameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// These stay at 1920 by 1080 unless the host assigns them, while Unity's values are
        /// read-only and follow the real window.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    /// <summary>PlayerPrefs kept in a JSON file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void Load()
        {
            values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
        }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        /// <summary>
        /// Every Set writes the JSON file at once, while Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, object value) { _ = Application.persistentDataPath; values[key] = value; Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) { _ = Application.persistentDataPath; return values.TryGetValue(key, out var v) && v is long l ? (int)l : values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { _ = Application.persistentDataPath; return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { _ = Application.persistentDataPath; return values.ContainsKey(key); }
    }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>The legacy input state; the host feeds it (mouse, touches) before each frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        public static readonly List<Touch> touches = new List<Touch>();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int b) => held[b];
        public static bool GetMouseButtonDown(int b) => down[b];
        public static bool GetMouseButtonUp(int b) => up[b];

        /// <summary>Host: a mouse button goes down or up at the current mousePosition.</summary>
        public static void SetMouseButton(int b, bool pressed) { if (pressed && !held[b]) down[b] = true; if (!pressed && held[b]) up[b] = true; held[b] = pressed; }
        internal static void EndFrame() { Array.Clear(down); Array.Clear(up); mouseScrollDelta = Vector2.zero; }
        internal static void Reset() { EndFrame(); Array.Clear(held); touches.Clear(); }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor;
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// When no enabled camera is tagged MainCamera, any enabled camera is returned here, while
        /// Unity's Camera.main gives null.
        /// </summary>
        public static Camera main => Engine.Find(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera")
                                     ?? Engine.Find(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled);
        /// <summary>
        /// The camera is treated as orthographic and unrotated, while Unity applies the camera's
        /// real projection and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
        }
    }

    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        /// <summary>The texture last set (the shape shown), for the host to print.</summary>
        public static Texture2D current;
        public static bool visible = true;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) => current = texture;
    }

    public static class GUIUtility
    {
        /// <summary>
        /// This is a plain string, not the system clipboard that Unity reads and writes.
        /// </summary>
        public static string systemCopyBuffer = "";
    }
}
