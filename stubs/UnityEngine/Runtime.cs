// Part of the engine stand-in: stands in for the engine's runtime services: Time (fixed 1/50 s frames),
// Screen, Application, Debug (log to stderr + logMessageReceived), SystemInfo, QualitySettings, LayerMask,
// WWW.EscapeURL, TextAsset and Resources (text files from the output's Resources folder; art as blank placeholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 0.02f;
        internal static int frameCount;

        /// <summary>
        /// Every frame reports the same fixed 0.02 s step here. Unity's deltaTime follows the real
        /// time of each frame.
        /// </summary>
        public static float deltaTime => Step;
        public static float smoothDeltaTime => Step;
        public static float unscaledDeltaTime => Step;

        internal static void advance() => frameCount++;
        internal static void reset() => frameCount = 0;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        /// <summary>
        /// A fixed list of five modes here. Unity lists the display modes that the monitor
        /// supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1024, height = 768 }, new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1366, height = 768 }, new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 }
        };

        /// <summary>Sets the screen size (the host calls it too).</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The fullscreen argument is ignored here and only the stored size changes. Unity also
            // switches the window into or out of fullscreen.
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Spanish = 34 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        /// <summary>
        /// Both values are fixed here. Unity reports true when running in the Editor, and reports
        /// the operating system's language.
        /// </summary>
        public static bool isEditor => false;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Asks the host to stop after the current frame.</summary>
        public static void Quit() => PlayerLoop.QuitRequested = true;
        /// <summary>
        /// Does nothing here. Unity opens the address in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { }
        /// <summary>
        /// No file is written here. Unity saves the frame as a PNG image.
        /// </summary>
        public static void CaptureScreenshot(string filename) { }

        internal static void log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Debug
    {
        public static void Log(object message) => write(message, LogType.Log);
        public static void LogWarning(object message) => write(message, LogType.Warning);
        public static void LogError(object message) => write(message, LogType.Error);

        static void write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.log(text, new System.Diagnostics.StackTrace(2, true).ToString(), type);
        }

        /// <summary>An exception thrown by a message or coroutine: reported and the frame goes on, as in the engine.</summary>
        internal static void logException(Exception e)
        {
            string text = e.GetType().Name + ": " + e.Message;
            Console.Error.WriteLine(e);
            Application.log(text, e.InnerException == null ? e.StackTrace ?? "" : e.ToString(), LogType.Exception);
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string processorType => RuntimeInformation.ProcessArchitecture + " x" + Environment.ProcessorCount;
        /// <summary>
        /// A fixed name here. Unity reports the actual graphics device, and gives "Null Device"
        /// only when run without graphics.
        /// </summary>
        public static string graphicsDeviceName => "Null Device";
    }

    public static class QualitySettings
    {
        static int sLevel;
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static int GetQualityLevel() => sLevel;
        public static void SetQualityLevel(int index) => sLevel = index;
    }

    public struct LayerMask
    {
        /// <summary>The engine's built-in layer names; project layers have no name here.</summary>
        public static string LayerToName(int layer) => layer switch
        {
            0 => "Default", 1 => "TransparentFX", 2 => "Ignore Raycast", 4 => "Water", 5 => "UI", _ => ""
        };
    }

    public static class WWW
    {
        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
    }

    public class TextAsset : Object
    {
        readonly string mText;
        internal TextAsset(string name, string text) { this.name = name; mText = text; }
        public string text => mText;
        public override string ToString() => mText;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

        /// <summary>Asset type of a path's first folder, for the untyped Load.</summary>
        static readonly Dictionary<string, Type> sFolderTypes = new Dictionary<string, Type>
        {
            ["Prefabs"] = typeof(GameObject), ["Textures"] = typeof(Texture2D), ["Terrain"] = typeof(Texture2D), ["Materials"] = typeof(Material),
            ["Audio"] = typeof(AudioClip), ["Sounds"] = typeof(AudioClip), ["Fonts"] = typeof(Font),
            ["Meshes"] = typeof(Mesh), ["Cubemaps"] = typeof(Cubemap)
        };

        /// <summary>Text asset from Resources/path.xml|.txt, else a placeholder of the path's folder type, else null.</summary>
        public static Object Load(string path)
        {
            int slash = path.IndexOf('/');
            sFolderTypes.TryGetValue(slash < 0 ? path : path.Substring(0, slash), out Type type);
            return load(path, type);
        }

        public static T Load<T>(string path) where T : Object => load(path, typeof(T)) as T;

        static Object load(string path, Type type)
        {
            string key = path + "|" + type;
            if (sCache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object result = null;
            if (type == null || type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                foreach (string ext in new[] { ".xml", ".txt", ".bytes", ".json", ".csv" })
                    if (File.Exists(file + ext)) { result = new TextAsset(Path.GetFileName(path), File.ReadAllText(file + ext)); break; }
            }
            // A path with no matching file still gives a blank placeholder for asset types other
            // than text. Unity's Resources.Load returns null for a missing asset.
            if (result == null && type != null && type != typeof(TextAsset)) result = placeholder(type, Path.GetFileName(path));
            sCache[key] = result;
            return result;
        }

        internal static void reset() => sCache.Clear();

        /// <summary>Blank stand-in for an art asset (prefabs are templates outside the scene).</summary>
        internal static Object placeholder(Type type, string name)
        {
            if (type == typeof(Object) || type == typeof(GameObject)) return new GameObject(name, false) { mPlaceholder = true };
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type == typeof(Transform)) return null;
                var go = new GameObject(name, false) { mPlaceholder = true };
                Component c = go.AddComponent(type);
                if (type.Assembly != typeof(Object).Assembly) fillPlaceholderFields(c, 0);
                return c;
            }
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(4, 4) { name = name };
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null) return null;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        /// <summary>Fills the serialized fields of a blank game behaviour as the engine would load them:
        /// art references get placeholders, missing arrays 8 blank entries, serializable classes instances, strings "".</summary>
        internal static void fillPlaceholderFields(object target, int depth)
        {
            foreach (FieldInfo f in GameObject.instanceFields(target.GetType()))
            {
                if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                object v = f.GetValue(target);
                Type t = f.FieldType;
                if (t.IsArray)
                {
                    Type e = t.GetElementType();
                    var arr = (Array)v ?? Array.CreateInstance(e, 8);
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(blank(e, arr.GetValue(i), f.Name + i, depth), i);
                    f.SetValue(target, arr);
                }
                else f.SetValue(target, blank(t, v, f.Name, depth));
            }
        }

        static object blank(Type t, object v, string name, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t)) return Object.isNull(v as Object) ? placeholder(t, name) : v;
            if (t == typeof(string)) return v ?? "";
            if (depth >= 7 || t.IsPrimitive || t.IsEnum || t.Assembly == typeof(Object).Assembly || !t.IsDefined(typeof(SerializableAttribute), false)
                || t.Assembly == typeof(object).Assembly || t.IsGenericType) return v;
            if (t.IsValueType || v == null)
            {
                if (v == null && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null) return v;
                v ??= Activator.CreateInstance(t, true);
            }
            fillPlaceholderFields(v, depth + 1);
            return v;
        }
    }
}
