// Stand-in for UnityEngine: Debug, Time, Application, Screen, PlayerPrefs and AsyncOperation.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();
        /// <summary>
        /// Always true here; in Unity it is true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        public static ILogger unityLogger { get; } = new Logger();

        static void Write(string prefix, object message)
        {
            lock (gate) Console.Out.WriteLine(prefix + (message ?? "Null"));
            Application.RaiseLog(message?.ToString() ?? "Null", prefix);
        }
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogWarning(object message, Object context) => Write("[Warning] ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("[Warning] ", string.Format(format, args));
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogError(object message, Object context) => Write("[Error] ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("[Error] ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("[Exception] ", exception);
        public static void LogException(Exception exception, Object context) => Write("[Exception] ", exception);
        /// <summary>
        /// Reported as an error here; Unity's Debug.Assert logs with LogType.Assert, a type
        /// RaiseLog never produces.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
        /// <summary>
        /// DrawLine, DrawRay and Break do nothing here; in Unity the first two draw in the Scene
        /// view and Break pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
        public static void Break() { }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(object message) { if (logEnabled) Debug.Log(message); }
    }

    public static class Time
    {
        static readonly Stopwatch clock = new Stopwatch();
        static double lastFrame;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Plain deltaTime here; Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Same as time here; in Unity it advances in fixedDeltaTime steps.
        /// </summary>
        public static float fixedTime => time;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        public static double realtimeSinceStartupAsDouble => clock.Elapsed.TotalSeconds;
        /// <summary>
        /// Never reset when a scene loads here, unlike Unity.
        /// </summary>
        public static float timeSinceLevelLoad => time;

        internal static void Begin()
        {
            clock.Restart();
            lastFrame = 0;
            time = unscaledTime = deltaTime = unscaledDeltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }

        internal static void NextFrame()
        {
            var now = clock.Elapsed.TotalSeconds;
            var delta = (float)Math.Min(now - lastFrame, maximumDeltaTime);
            lastFrame = now;
            unscaledDeltaTime = delta;
            unscaledTime += delta;
            deltaTime = delta * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Japanese = 22, English = 10, Unknown = 43 }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();

        public static event LogCallback logMessageReceived;
        public static event LowMemoryCallback lowMemory;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("PROGRAM_DATA");
                dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "data" : dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string temporaryCachePath { get { var d = Path.Combine(persistentDataPath, "Cache"); Directory.CreateDirectory(d); return d; } }
        public static string consoleLogPath => "";
        /// <summary>
        /// Fixed values from here on; Unity reports the real platform, language and reachability of
        /// the running system.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isFocused => true;
        public static string version { get; set; } = "1.0.0";
        public static string productName => "Program";
        public static string companyName => "Program";
        public static string identifier => "com.program.app";
        public static string unityVersion => "2020.3.0f1";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; } = true;
        public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Only logs the address here; Unity opens it with the system's default handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() => Quit(0);
        /// <summary>
        /// exitCode is ignored here; Unity's standalone players use it as the process exit code.
        /// </summary>
        public static void Quit(int exitCode)
        {
            quitting?.Invoke();
            Engine.Quit();
        }

        internal static void RaiseLog(string message, string prefix)
        {
            var type = prefix.StartsWith("[Error") ? LogType.Error : prefix.StartsWith("[Exc") ? LogType.Exception : prefix.StartsWith("[Warn") ? LogType.Warning : LogType.Log;
            // The stack trace passed on is always empty here, while Unity supplies one.
            logMessageReceived?.Invoke(message, "", type);
        }
    }

    public struct Resolution
    {
        public int width, height;
        public int refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920x1080 until SetResolution is called; Unity reports the real window size.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static float dpi => 96f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1024, height = 576, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            SetResolution(w, h, mode != FullScreenMode.Windowed);
            fullScreenMode = mode;
        }
        /// <summary>
        /// refreshRate is ignored here.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int refreshRate) => SetResolution(w, h, full);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed identifier here; Unity returns one per device.
        /// </summary>
        public static string deviceUniqueIdentifier => "program-device";
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static DeviceType deviceType => DeviceType.Desktop;
        public static int systemMemorySize => 16384;
        public static string graphicsDeviceName => "None";
        public static bool supportsGyroscope => false;
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    /// <summary>PlayerPrefs kept in a JSON file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> values = new Dictionary<string, JToken>();
        static readonly object gate = new object();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Reload()
        {
            lock (gate)
            {
                values = File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, JToken>()
                    : new Dictionary<string, JToken>();
            }
        }

        /// <summary>
        /// Each change rewrites the whole file at once here; Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string key, JToken value)
        {
            lock (gate)
            {
                values[key] = value;
                Save();
            }
        }

        public static void SetInt(string key, int value) => Set(key, new JValue(value));
        public static void SetFloat(string key, float value) => Set(key, new JValue(value));
        public static void SetString(string key, string value) => Set(key, new JValue(value ?? ""));
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
        {
            lock (gate) return values.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;
        }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue)
        {
            lock (gate) return values.TryGetValue(key, out var v) && (v.Type == JTokenType.Float || v.Type == JTokenType.Integer) ? v.Value<float>() : defaultValue;
        }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue)
        {
            lock (gate) return values.TryGetValue(key, out var v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;
        }
        public static bool HasKey(string key) { lock (gate) return values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { values.Remove(key); Save(); } }
        public static void DeleteAll() { lock (gate) { values.Clear(); Save(); } }
        public static void Save()
        {
            lock (gate) File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        float progressValue;
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : progressValue;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onCompleted += value; }
            remove => onCompleted -= value;
        }
        event Action<AsyncOperation> onCompleted;

        internal void SetProgress(float value) => progressValue = value;
        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            var handlers = onCompleted;
            onCompleted = null;
            handlers?.Invoke(this);
        }
        /// <summary>Completes the operation on the main thread (from any thread).</summary>
        internal void CompleteOnMainThread()
        {
            if (Engine.IsMainThread) Complete();
            else Engine.Post(Complete);
        }
    }
}
