// Stand-in for the Unity engine (not the engine itself): time, log, saved settings, resources, application, screen, input,
// physics (a ray hits nothing) and the attributes the game's code carries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float realtimeSinceStartup { get { return Engine._time; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>Saved settings, kept in a file under Application.persistentDataPath as the phone keeps them.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) _values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                }
                return _values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static int GetInt(string key) { return Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : 0; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static string GetString(string key) { return Values.TryGetValue(key, out var v) ? v : ""; }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    /// <summary>Reads the files below the game's Resources folder, copied beside the program.</summary>
    public static class Resources
    {
        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Any type other than TextAsset gives null, where Unity also loads textures, sprites,
            // audio and other assets.
            if (file == null || typeof(T) != typeof(TextAsset)) return null;
            return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }

        /// <summary>
        /// Frees nothing, unlike Unity, which unloads assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public static class Application
    {
        public static string persistentDataPath { get; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string streamingAssetsPath { get; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Fixed values here; Unity reads them from the player settings.
        /// </summary>
        public static string productName { get { return "Supermarket"; } }
        public static string version { get { return "1.0.0"; } }
        public static void Quit()
        {
            // Only logs, where Unity closes the application.
            Debug.Log("Application.Quit");
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3,
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080, where Unity reports the real screen size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    /// <summary>The touch screen: the host presses and releases a point; nothing else is read.</summary>
    public static class Input
    {
        static bool _down, _pressed, _up;
        static int _frame;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return _down ? 1 : 0; } }

        public static bool GetMouseButton(int button) { return button == 0 && _down; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _pressed && _frame == Engine._frame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _up && _frame == Engine._frame; }
        /// <summary>
        /// Always 0, unlike Unity, which reads the named input axis.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetKeyDown(KeyCode key) { return _keyFrame == Engine._frame && _key == key; }

        static KeyCode _key;
        static int _keyFrame;

        /// <summary>The host's part: a key (the phone's back key is Escape) is pressed, seen by the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            _key = key;
            _keyFrame = Engine._frame + 1;
        }

        /// <summary>The host's part: a finger goes down (true) or up (false) at a screen point, seen by the next frame.</summary>
        public static void Touch(Vector3 position, bool down)
        {
            mousePosition = position;
            _pressed = down && !_down;
            _up = !down && _down;
            _down = down;
            _frame = Engine._frame + 1;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public static class LayerMask
    {
        static readonly List<string> _layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            int i = _layers.IndexOf(layerName);
            if (i >= 0) return i;
            // An unknown name is added as a new layer, unlike Unity, which returns -1.
            _layers.Add(layerName);
            return _layers.Count - 1;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, -1);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.SceneManagement
{
    internal static class SceneManagementNamespace
    {
    }
}

namespace UnityEngine.Rendering
{
    internal static class RenderingNamespace
    {
    }
}
