// Stand-in for the engine's services: Time (simulated, advanced by Engine_Loop), Debug and the log
// event, Application, PlayerPrefs (a file in the folder that Engine_Settings names), Resources,
// Screen, SystemInfo, the attributes that scripts carry, and blank assets (clips, sprites,
// textures) with the components that only record what they were told (AudioSource, Animator).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>What the player's command line sets: folders, platform, build.</summary>
    public static class Engine_Settings
    {
        public static string DataFolder = Path.Combine(Path.GetTempPath(), "player-data");
        /// <summary>The files shipped as they are with the game (Application.streamingAssetsPath).</summary>
        public static string StreamingAssets = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static bool DevelopmentBuild;
        public static string Version = "1.0";
        /// <summary>Where web requests go: the server stand-in on this machine (none: no network).</summary>
        public static string WebHost;
        public static int WebPort = 80;
        /// <summary>What the microphone hears next (the player's say command).</summary>
        public static readonly Queue<string> Heard = new Queue<string>();
        /// <summary>Where Application.OpenURL and Quit say what they would do.</summary>
        public static Action<string> Say = s => Console.WriteLine(s);
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Each of these follows the simulated time here; in Unity realtimeSinceStartup is
        /// wall-clock time, unscaledTime ignores timeScale, and fixedDeltaTime is its own settable
        /// step, 0.02 by default.
        /// </summary>
        public static float unscaledTime => time;
        public static float unscaledDeltaTime => deltaTime;
        public static float realtimeSinceStartup => time;
        public static float timeSinceLevelLoad => time;
        public static float fixedDeltaTime => deltaTime;
        /// <summary>
        /// Only stored: Advance ignores it, so a timeScale of 0 does not pause time as it would in
        /// Unity.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static void Advance(float step) { deltaTime = step; time += step; frameCount++; }
        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild => Engine_Settings.DevelopmentBuild;
        public static void Log(object message) => Write(message, LogType.Log);
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogError(object message, Object context) => Write(message, LogType.Error);
        public static void LogErrorFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Error);
        public static void LogException(Exception exception) =>
            Application.Report(exception.GetType().Name + ": " + exception.Message, Engine_Stack(exception.StackTrace), LogType.Exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition, object message = null) { if (!condition) Write(message ?? "Assertion failed", LogType.Assert); }
        public static void Break() { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        private static void Write(object message, LogType type) =>
            Application.Report(message?.ToString() ?? "Null", Environment.StackTrace, type);
        /// <summary>.NET's stack ("   at A.B.M(T a) in f:line N") in the engine's form ("A.B.M (T a) (at f:N)").</summary>
        private static string Engine_Stack(string stack) =>
            Regex.Replace(stack ?? "", @"^\s*at (.+?)\((.*?)\)(?: in (.+):line (\d+))?\r?$",
                m => m.Groups[1].Value + " (" + m.Groups[2].Value + ")" + (m.Groups[3].Success ? " (at " + m.Groups[3].Value + ":" + m.Groups[4].Value + ")" : ""),
                RegexOptions.Multiline);
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18,
        WSAPlayerX64 = 19, WSAPlayerARM = 20
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Hebrew = 16, English = 10 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        /// <summary>Every log line also goes here (the player prints errors and exceptions).</summary>
        public static Action<string, LogType> Console_Log = (m, t) => { };

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            Console_Log(condition, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        public static RuntimePlatform platform => Engine_Settings.Platform;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static string version => Engine_Settings.Version;
        public static string productName => "Game";
        public static string identifier => "com.game.player";
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine_Settings.DataFolder); return Engine_Settings.DataFolder; } }
        /// <summary>
        /// In Unity dataPath and temporaryCachePath are folders of their own, not
        /// persistentDataPath.
        /// </summary>
        public static string dataPath => persistentDataPath;
        public static string streamingAssetsPath => Engine_Settings.StreamingAssets;
        public static string temporaryCachePath => persistentDataPath;
        /// <summary>
        /// Fixed values in this stub; Unity reports the device's real connection and language.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage => SystemLanguage.Hebrew;
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static void OpenURL(string url) => Engine_Settings.Say("[open url] " + url);
        /// <summary>
        /// Unlike Unity, which ends the application, this only reports it and runs the quit events;
        /// the program goes on, and Quit(int) drops its exit code.
        /// </summary>
        public static void Quit() { Engine_Settings.Say("[quit]"); quitting?.Invoke(); Engine_Loop.Broadcast("OnApplicationQuit"); }
        public static void Quit(int exitCode) => Quit();
    }

    /// <summary>Key-value settings kept in one JSON file in the data folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;
        private static string _file;

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (_values == null || _file != file)
                {
                    _file = file;
                    _values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Writes the file on every set; Unity keeps changes in memory until Save or the
            // application quits.
            Save();
        }

        public static void Save() => File.WriteAllText(Path.Combine(Application.persistentDataPath, "playerprefs.json"), JsonSerializer.Serialize(Values));
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        /// <summary>Forgets what was read, so the next read loads the file again (a new run).</summary>
        public static void Reload() => _values = null;
    }

    public static class Resources
    {
        /// <summary>
        /// Completes at once and frees nothing, where Unity unloads the assets no longer
        /// referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        /// <summary>
        /// Any path gives a blank asset named after its file, never null; Unity returns null where
        /// the Resources folders hold no asset at that path.
        /// </summary>
        public static T Load<T>(string path) where T : Object => (T)Assets.Blank(typeof(T), path);
        public static Object Load(string path) => Assets.Blank(typeof(Object), path);
    }

    /// <summary>Blank art and audio: an asset of the asked type that carries its name.</summary>
    public static class Assets
    {
        public static Object Blank(Type type, string key)
        {
            var name = Path.GetFileNameWithoutExtension(key ?? "");
            if (type == typeof(GameObject)) return new GameObject(name, true);
            if (typeof(Component).IsAssignableFrom(type))
            {
                var g = new GameObject(name, true);
                return type.IsAssignableFrom(typeof(RectTransform)) ? g.transform : g.AddComponent(type);
            }
            var o = (Object)Activator.CreateInstance(type == typeof(Object) ? typeof(TextAsset) : type, true);
            o.name = name;
            return o;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; }
        /// <summary>The monitor's one mode, whatever the window's size.</summary>
        public static Resolution[] resolutions => new[] { new Resolution { width = 1920, height = 1080 } };
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public struct Resolution { public int width; public int height; public int refreshRate; }
    public enum ScreenOrientation { Portrait, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed device facts in this stub; in Unity these come from the hardware.
        /// </summary>
        public static string deviceUniqueIdentifier => "player-device-1";
        public static string deviceModel => "Player";
        public static string deviceName => "player";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 4096;
        public static DeviceType deviceType => DeviceType.Handheld;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => "player";
        public static string graphicsDeviceName => "none";
        public static string graphicsDeviceVendor => "none";
        public static int graphicsMemorySize => 0;
        public static int maxTextureSize => 4096;
    }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } public RequireComponent(Type a, Type b) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; }

    // ---- blank assets and recording components ----
    public class TextAsset : Object { public string text = ""; public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text); }
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }
    public class Texture : Object { public int width = 1; public int height = 1; }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        internal Texture2D() { }
        /// <summary>
        /// Any non-empty data counts as loaded and the size stays as it was; Unity decodes PNG or
        /// JPG data, resizes the texture, and returns false on data it cannot decode.
        /// </summary>
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;
        public void Apply() { }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture?.name };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }
    /// <summary>Thrown where a script uses an engine object that was destroyed.</summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Material : Object { public Color color = Color.white; }
    public class Font : Object { }

    public class AudioClip : Object
    {
        public float length;
        public int samples;
        public int frequency = 16000;
        public int channels = 1;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        /// <summary>
        /// The buffer is left as it is; Unity's GetData fills it with the clip's samples, and
        /// SetData writes them into the clip.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples) => true;
        public bool SetData(float[] data, int offsetSamples) => true;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / Math.Max(1, frequency) };
    }

    /// <summary>The device's microphones: the player's, which hears what the say command gives.</summary>
    public static class Microphone
    {
        public static string[] devices => new[] { "player" };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float spatialBlend;
        public bool mute;
        public bool playOnAwake;
        public float time;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, as no audio runs out; in Unity it turns false
        /// when a clip that does not loop ends. PlayDelayed ignores its delay and PlayOneShot plays
        /// nothing.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Triggers and parameters are only recorded; no state changes, so
        /// GetCurrentAnimatorStateInfo always gives a default value, unlike Unity.
        /// </summary>
        public readonly List<string> Triggers = new List<string>();
        public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
        public float speed = 1f;
        public void SetTrigger(string name) => Triggers.Add(name);
        public void ResetTrigger(string name) => Triggers.Remove(name);
        public void SetBool(string name, bool value) => Parameters[name] = value;
        public bool GetBool(string name) => Parameters.TryGetValue(name, out var v) && (bool)v;
        public void SetInteger(string name, int value) => Parameters[name] = value;
        public void SetFloat(string name, float value) => Parameters[name] = value;
        public void Play(string state) => Triggers.Add(state);
        public void Play(int stateNameHash, int layer, float normalizedTime) => Triggers.Add(stateNameHash.ToString());
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
        public void Play(string state, int layer, float time) => Triggers.Add(state);
    }

    public struct AnimatorStateInfo { public int fullPathHash; }

    public enum KeyCode { Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, KeypadEnter = 271, RightAlt = 307, LeftAlt = 308 }

    /// <summary>The player's keys (its key command); no mouse: every axis is at rest.</summary>
    public static class Input
    {
        /// <summary>Each key's frames of going down and of going up (int.MaxValue: still held).</summary>
        internal static readonly Dictionary<KeyCode, (int down, int up)> Keys = new Dictionary<KeyCode, (int down, int up)>();
        public static bool GetKey(KeyCode key) => Keys.TryGetValue(key, out var k) && k.down <= Time.frameCount && Time.frameCount < k.up;
        public static bool GetKeyDown(KeyCode key) => Keys.TryGetValue(key, out var k) && k.down == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => Keys.TryGetValue(key, out var k) && k.up == Time.frameCount;
        /// <summary>The player's key command: down in the next frame (held until up unless up too), up in the frame after.</summary>
        public static void Key(KeyCode key, bool down, bool up)
        {
            var next = Time.frameCount + 1;
            if (down) Pressed();
            var from = down ? next : Keys.TryGetValue(key, out var k) ? k.down : 0;
            Keys[key] = (from, !up ? int.MaxValue : down ? next + 1 : next);
        }
        private static int _pressedFrame = -1;
        /// <summary>True in the frame after the player's click, typing or key.</summary>
        public static bool anyKeyDown => Time.frameCount == _pressedFrame;
        /// <summary>The player clicked or typed: the next frame sees a key (or button) pressed.</summary>
        public static void Pressed() => _pressedFrame = Time.frameCount + 1;
        public static float GetAxis(string axisName) => 0f;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// Any Camera found serves; Unity's main camera is the first enabled one tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        public float orthographicSize = 5f;
        public Color backgroundColor;
        /// <summary>
        /// Points are returned unchanged; Unity projects them between screen and world space.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
    }

    public class Renderer : Component { public bool enabled = true; public Material material = new Material(); }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
}

namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
