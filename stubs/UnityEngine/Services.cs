// Stand-in for Unity's services: Time, Screen, Application, Debug, Input (one touch, keys), PlayerPrefs
// (kept in a JSON file), JsonUtility, Resources, scenes, the camera, GUI labels, sprites and audio sources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        public static float time => Engine.time;
        public static float timeSinceLevelLoad => Engine.timeSinceLevelLoad;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size is reported here, unlike Unity, which reports the real screen.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        public static string version => "1.0";

        /// <summary>The game's Assets folder; set by the host.</summary>
        public static string dataPath { get; set; }

        public static void Quit() => Engine.quit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public enum KeyCode
    {
        Escape
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public int fingerId;
    }

    public static class Input
    {
        private static Touch? touch;
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>
        /// Only stored: the stub holds at most one touch whatever this is set to.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touch.HasValue ? 1 : 0;

        /// <summary>
        /// The index is ignored, and with no touch this throws from the empty nullable, whereas
        /// Unity checks the index against touchCount.
        /// </summary>
        public static Touch GetTouch(int index) => touch.Value;

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>The player's finger for the next frame (null: no touch).</summary>
        public static void SetTouch(TouchPhase phase, Vector2 position)
        {
            touch = new Touch { phase = phase, position = position };
            mousePosition = position;
        }

        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame()
        {
            keysDown.Clear();
            if (touch.HasValue && touch.Value.phase == TouchPhase.Ended) touch = null;
        }

        internal static void Clear()
        {
            touch = null;
            keysDown.Clear();
        }
    }

    /// <summary>Kept in the JSON file named by the environment variable PLAYERPREFS (default playerprefs.json).</summary>
    public static class PlayerPrefs
    {
        private static string path => Environment.GetEnvironmentVariable("PLAYERPREFS") is string p && p.Length > 0 ? p : "playerprefs.json";

        private static JsonObject Read() => File.Exists(path) && JsonNode.Parse(File.ReadAllText(path)) is JsonObject o ? o : new JsonObject();

        /// <summary>
        /// Rewrites the file on every Set, where Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        private static void Write(string key, JsonNode value)
        {
            var all = Read();
            all[key] = value;
            File.WriteAllText(path, all.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        private static T Get<T>(string key, T defaultValue) => Read()[key] is JsonValue v && v.TryGetValue(out T value) ? value : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Write(key, value);
        public static void SetFloat(string key, float value) => Write(key, value);
        public static void SetString(string key, string value) => Write(key, value);
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Serializes public fields and public properties but not private [SerializeField] fields,
        /// whereas Unity's JsonUtility takes public and [SerializeField] fields and no properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public static class Resources
    {
        /// <summary>Text files from Application.dataPath/Resources; everything else as the host registered it.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                string file = Application.dataPath + "/Resources/" + path + ".txt";
                return File.Exists(file) ? new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T : null;
            }
            Engine.assets.TryGetValue(path, out var asset);
            return asset as T ?? (asset as GameObject)?.GetComponent<T>();
        }

        public static T[] LoadAll<T>(string path) where T : Object =>
            Engine.assets.TryGetValue(path, out var asset) && asset is IEnumerable<Object> all ? all.OfType<T>().ToArray() : new T[0];

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    public class Camera : Behaviour
    {
        /// <summary>The first active camera: orthographic, 100 pixels a unit, the screen's centre at the origin.</summary>
        public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault(c => !c.IsDestroyed && c.gameObject.activeInHierarchy);

        internal static Vector2 ScreenToWorld(Vector2 p) => new Vector2((p.x - Screen.width / 2f) / 100f, (p.y - Screen.height / 2f) / 100f);

        public static Vector2 WorldToScreen(Vector2 p) => new Vector2(p.x * 100f + Screen.width / 2f, p.y * 100f + Screen.height / 2f);

        public Vector3 ScreenToWorldPoint(Vector3 position) => ScreenToWorld(position);

        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(ScreenToWorld(position).x, ScreenToWorld(position).y, -10), Vector3.forward);
    }

    [Serializable]
    public class GUIStyle { }

    public static class GUI
    {
        /// <summary>
        /// Only records the text; nothing is drawn and the rect and style are ignored.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Engine.labels.Add(text);
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool loop;
        /// <summary>How long one play lasts, as a clip's length would (a looping source plays until stopped).</summary>
        public float clipLength = 1.5f;
        private bool playing;
        private float startTime;

        public bool isPlaying => playing && (loop || Time.time - startTime < clipLength);

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop() => playing = false;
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
        /// <summary>The switch happens at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
