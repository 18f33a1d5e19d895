// Stand-in for the rest of the engine that the scripts call: Animator, audio, renderers, lights,
// Screen, Application, SystemInfo, PlayerPrefs, Debug, Input, Sprite, Texture2D and JsonUtility.
// The host sets the screen, the data folder and the mouse; sounds and opened addresses are logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        public float speed = 1f;
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>The triggers set so far, oldest first.</summary>
        public readonly List<string> triggers = new List<string>();

        public static int StringToHash(string name)
        {
            int hash = name.Aggregate(17, (h, ch) => unchecked(h * 31 + ch));
            names[hash] = name;
            return hash;
        }

        /// <summary>
        /// An id not made by StringToHash throws KeyNotFoundException here, where Unity only warns;
        /// triggers also stay in the list instead of being consumed by a transition.
        /// </summary>
        public void SetTrigger(int id) => triggers.Add(names[id]);
        public void SetFloat(int id, float value) => floats[names[id]] = value;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("sound: " + clip.name);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Bounds bounds;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public float spotAngle = 30f;
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static float dpi = 440f;
    }

    public enum SystemLanguage { English }

    public static class Application
    {
        /// <summary>
        /// A settable field here so a folder can be chosen for it; in Unity it is read-only.
        /// </summary>
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static void OpenURL(string url) => Debug.Log("open url: " + url);
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in phone";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    // Kept as key=value lines in a file under persistentDataPath.
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, int> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Read().ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out var v) ? v : defaultValue;

        /// <summary>
        /// Rewrites the whole file on every call, so the value is on disk at once; Unity keeps
        /// changes in memory until PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            var all = Read();
            all[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, all.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Debug
    {
        /// <summary>Every line logged so far; each is also printed.</summary>
        public static readonly List<string> lines = new List<string>();

        public static void Log(object message)
        {
            lines.Add(message?.ToString());
            Console.WriteLine(message);
        }

        public static void LogError(object message) => Log("error: " + message);
    }

    // The mouse, fed by the host once a frame; the edges last one frame.
    public static class Input
    {
        static bool held, down, up;
        public static Vector3 mousePosition;

        public static void Feed(bool pressed, Vector3 position)
        {
            down |= pressed && !held;
            up |= !pressed && held;
            held = pressed;
            mousePosition = position;
        }

        internal static void EndFrame() { down = up = false; }

        /// <summary>
        /// Ignores the button number, so every button reads the same edge, unlike Unity, which
        /// tracks each button separately.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => down;
        public static bool GetMouseButtonUp(int button) => up;
    }

    public class Texture2D : Object
    {
        public readonly int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // The stand-in screen is blank, so the pixels read stay blank.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public byte[] EncodeToPNG() => BigGustave.PngBuilder.Create(width, height, true).Save();
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = "photo" };
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
