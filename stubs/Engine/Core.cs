// Part of the engine stand-in: Debug, Time, Screen, Application, PlayerPrefs, Resources, assets, built-in components,
// asset bundles, enums and attributes.
//
// Asset bundles: the body of a bundle is a text list, one asset per line, "[Type:]name" ('#' lines and blank lines
// are skipped). Type is an engine type name (Sprite, Material, Shader, AudioClip, GameObject)
// or a component type (e.g. SpriteRenderer: an asset GameObject named name carrying that component, its sprite a
// blank Sprite of the same name); no type means Sprite. LoadAssetWithSubAssetsAsync(name) returns every asset of the
// bundle (the stand-in treats a bundle as one asset with its sub-assets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string line)
        {
            lock (EngineHost.Logs) EngineHost.Logs.Add(line);
            if (EngineHost.Echo) Console.WriteLine(line);
        }
        static string S(object o) { return o == null ? "Null" : o.ToString(); }
        public static void Log(object message) { Write(S(message)); }
        public static void LogError(object message) { Write("Error: " + S(message)); }
    }

    /// <summary>Game time: advanced by the host's EngineHost.Step(deltaTime) only.</summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { frameCount++; time += dt; }
        internal static void Reset() { time = 0; frameCount = 0; }
    }

    public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4 }
    public enum DeviceOrientation { LandscapeLeft, LandscapeRight }
    public enum SystemLanguage { English = 10, Japanese = 22, ChineseTraditional = 41 }

    public static class Screen
    {
        /// <summary>
        /// In this stub the size is fixed at 1280 by 720, unlike Unity, where width and height
        /// report the actual screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = Path.GetTempPath();
        /// <summary>isEditor and systemLanguage may be set by the host.</summary>
        public static bool isEditor { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// Does nothing in this stub, whereas Unity opens the URL with the system's default
        /// handler.
        /// </summary>
        public static void OpenURL(string url) { }
        /// <summary>Sets EngineHost.QuitRequested and sends OnApplicationQuit to every behaviour (once).</summary>
        public static void Quit() { Rt.Quit(); }
    }

    /// <summary>Kept in PlayerPrefs.txt in the folder given to EngineHost.Reset, written on every change.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        internal static void Load(string dir)
        {
            values.Clear();
            file = Path.Combine(dir, "PlayerPrefs.txt");
            if (!File.Exists(file)) return;
            foreach (var line in File.ReadAllLines(file))
            {
                var p = line.Split('\t');
                if (p.Length != 3) continue;
                var key = Unescape(p[1]);
                var v = Unescape(p[2]);
                values[key] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static void Save()
        {
            if (file == null) return;
            var sb = new StringBuilder();
            foreach (var kv in values)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
                sb.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(file, sb.ToString());
        }

        /// <summary>
        /// In this stub, every change rewrites the whole file at once, whereas Unity keeps changes
        /// in memory until PlayerPrefs.Save is called or the application quits.
        /// </summary>
        static void Set(string key, object v) { values[key] = v; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
    }

    /// <summary>Text files under EngineHost.ResourcesPath load as TextAsset; anything else is a blank placeholder of the
    /// requested type named after the last path segment (a GameObject/component request gives a prefab placeholder).</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>path + any extension under ResourcesPath, ignoring case like the engine does.</summary>
        static string FindFile(string path)
        {
            var dir = EngineHost.ResourcesPath;
            var parts = path.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir)) return null;
                string found = null;
                foreach (var e in i < parts.Length - 1 ? Directory.GetDirectories(dir) : Directory.GetFiles(dir))
                {
                    var n = Path.GetFileName(e);
                    if (i == parts.Length - 1) { if (n.EndsWith(".meta")) continue; n = Path.GetFileNameWithoutExtension(n); }
                    if (string.Equals(n, parts[i], StringComparison.OrdinalIgnoreCase)) { found = e; break; }
                }
                if (found == null) return null;
                dir = found;
            }
            return dir;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + "|" + path;
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            string leaf = path.Substring(path.LastIndexOf('/') + 1);
            Object result = null;
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset))
            {
                var file = FindFile(path);
                if (file != null) result = new TextAsset(File.ReadAllBytes(file)) { name = leaf };
            }
            if (result == null && systemTypeInstance != typeof(TextAsset)) result = Rt.Asset(systemTypeInstance, leaf);
            if (result != null) cache[key] = result;
            return result;
        }
        /// <summary>
        /// Does nothing in this stub, whereas Unity releases the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    // ---- assets ----
    public class Sprite : Object
    {
        internal Sprite() { }
        /// <summary>
        /// Every sprite reports a fixed 100 by 100 rect in this stub, whereas in Unity it is the
        /// sprite's own area in its texture.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, 100, 100); } }
    }
    public class Shader : Object
    {
        internal Shader() { }
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        /// <summary>Every name is known to the stand-in: returns one shader object per name.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!known.TryGetValue(name, out var s) || !s) known[name] = s = new Shader { name = name };
            return s;
        }
    }
    public class Material : Object
    {
        internal Material() { shader = Shader.Find("Sprites/Default"); }
        public Shader shader { get; set; }
    }
    public class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public sealed class AssetBundle : Object
    {
        internal readonly List<Object> assets = new List<Object>();
        internal AssetBundle() { }

        internal static AssetBundle FromList(string list, string bundleName)
        {
            var ab = new AssetBundle { name = bundleName };
            foreach (var raw in list.Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int colon = line.IndexOf(':');
                Type type = typeof(Sprite);
                if (colon > 0)
                {
                    var tn = line.Substring(0, colon);
                    type = typeof(Object).Assembly.GetType("UnityEngine." + tn) ?? typeof(Object).Assembly.GetType("UnityEngine.UI." + tn) ?? typeof(Sprite);
                    line = line.Substring(colon + 1).Trim();
                }
                var a = Rt.Asset(type, line);
                if (a != null) ab.assets.Add(a is Component c ? c.gameObject : a);
            }
            return ab;
        }

        public AssetBundleRequest LoadAllAssetsAsync() { return new AssetBundleRequest(assets.ToArray()); }
        public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name) { return new AssetBundleRequest(assets.ToArray()); }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in assets) a.destroyed = true;
            destroyed = true;
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        readonly Object[] all;
        internal AssetBundleRequest(Object[] all) { this.all = all; done = true; }
        public Object[] allAssets { get { return all; } }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        /// <summary>Nothing is ever cached by the stand-in.</summary>
        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
    }

    public struct Hash128
    {
        string hex;
        public static Hash128 Parse(string hashString)
        {
            var sb = new StringBuilder();
            foreach (var c in (hashString ?? "").Trim().ToLowerInvariant()) if (Uri.IsHexDigit(c) && sb.Length < 32) sb.Append(c);
            return new Hash128 { hex = sb.ToString().PadRight(32, '0') };
        }
        public override string ToString() { return hex ?? new string('0', 32); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.ToString() == b.ToString(); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Hash128 h && h == this; }
        public override int GetHashCode() { return ToString().GetHashCode(); }
    }

    // ---- built-in components ----
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        /// <summary>The first active enabled camera tagged MainCamera, else the first active enabled camera.</summary>
        public static Camera main
        {
            get
            {
                // Unity's Camera.main returns null when no enabled camera is tagged MainCamera,
                // whereas this stub falls back to any active, enabled camera.
                Camera any = null;
                foreach (var g in Rt.objects)
                {
                    if (g.destroyed || !g.activeInHierarchy) continue;
                    var c = g.GetComponent<Camera>();
                    if (c == null || !c.enabled) continue;
                    if (g.tag == "MainCamera") return c;
                    if (any == null) any = c;
                }
                return any;
            }
        }
        float Unit { get { return 2f * orthographicSize / Screen.height; } }
        /// <summary>Orthographic mapping: the screen centre is the camera position; z is the distance from the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * Unit, c.y + (p.y - Screen.height / 2f) * Unit, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / Unit + Screen.width / 2f, (p.y - c.y) / Unit + Screen.height / 2f, p.z - c.z);
        }
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>The stand-in plays no animations.</summary>
        public void SetTrigger(string name) { }
    }

    public sealed class ParticleSystem : Component
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        /// <summary>
        /// Play and PlayOneShot make no sound in this stub, unlike Unity.
        /// </summary>
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        /// <summary>Built-in layers keep their numbers; any other name gets the next user layer (8, 9, ...), like project layers.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            // Unity returns -1 for a name not defined among the project's layers, whereas this
            // stub assigns such a name a new layer.
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
    }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
