// Part of the engine stand-in: the host API (EngineHost) and the runtime behind it (frame loop, messages,
// coroutines, destruction, cloning, scenes, placeholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What the host (example/ and tests/) drives the stand-in engine with.</summary>
    public static class EngineHost
    {
        /// <summary>Destroys every object, unloads scenes, clears scene builders, Time, Input, logs, quit flag;
        /// PlayerPrefs are reloaded from dataPath, which also becomes Application.persistentDataPath.</summary>
        public static void Reset(string dataPath)
        {
            Rt.ResetAll();
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Load(dataPath);
        }

        /// <summary>The builder SceneManager.LoadScene(name, ...) runs; objects it creates belong to that scene.</summary>
        public static void RegisterScene(string name, Action build) { Rt.builders[name] = build; }

        /// <summary>One frame of exactly deltaTime game seconds.</summary>
        public static void Step(float deltaTime) { Rt.Step(deltaTime); }

        /// <summary>Steps frames (sleeping ~1 ms between them; deltaTime = real elapsed x TimeScale, at most
        /// 1/3 s like the engine's maximumDeltaTime) until done() or the real-time timeout; returns done().</summary>
        public static bool RunUntil(Func<bool> done, double timeoutSeconds = 30)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!done())
            {
                double now = clock.Elapsed.TotalSeconds;
                if (now > timeoutSeconds) break;
                System.Threading.Thread.Sleep(1);
                now = clock.Elapsed.TotalSeconds;
                Rt.Step((float)Math.Min((now - last) * TimeScale, 1.0 / 3.0));
                last = now;
            }
            return done();
        }

        /// <summary>Runs frames until Application.Quit is called.</summary>
        public static void RunUntilQuit() { RunUntil(() => QuitRequested, double.PositiveInfinity); }

        /// <summary>Sends OnApplicationPause(paused) to every awake behaviour (the app going to / back from background).</summary>
        public static void Pause(bool paused) { Rt.Broadcast("OnApplicationPause", paused); }

        public static bool QuitRequested { get; internal set; }
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static float TimeScale { get; set; } = 10f;
        /// <summary>When true, Debug.Log lines are also written to the console.</summary>
        public static bool Echo { get; set; }
        /// <summary>Every Debug.Log / LogError line (errors prefixed).</summary>
        public static readonly List<string> Logs = new List<string>();
        /// <summary>Exceptions thrown by messages, coroutines and tween callbacks (caught and logged, as the engine does).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
    }

    internal static class Rt
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Action> pollers = new List<Action>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> loadedScenes = new List<string>();
        internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        internal static string buildingScene;
        internal static int defer;
        static bool quitSent;

        internal static void ResetAll()
        {
            foreach (var g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
            pollers.Clear(); builders.Clear(); loadedScenes.Clear(); pending.Clear();
            buildingScene = null; defer = 0; quitSent = false;
            EngineHost.QuitRequested = false;
            lock (EngineHost.Logs) EngineHost.Logs.Clear();
            EngineHost.Errors.Clear();
            Time.Reset();
            Input.Clear();
            Resources.cache.Clear();
            DG.Tweening.DOTween.Clear();
            I2.Loc.LocalizationManager.CurrentLanguage = "English";
            Application.isEditor = false;
            Application.systemLanguage = SystemLanguage.English;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            EngineHost.Errors.Add(e);
            Debug.LogError(e.ToString());
        }

        // ---- messages ----
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        static MethodInfo Method(Type type, string name, int args)
        {
            if (!methods.TryGetValue(type, out var d)) methods[type] = d = new Dictionary<string, MethodInfo>();
            if (d.TryGetValue(name, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition) { m = mi; break; }
            return d[name] = m;
        }

        /// <summary>Calls the message by name (private ones too, most derived first); arg is passed to one-parameter messages.</summary>
        internal static void Send(MonoBehaviour b, string name, object arg = null)
        {
            var m = Method(b.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, arg == null ? null : new[] { arg });
                if (r is IEnumerator e) b.StartCoroutine(e);
            }
            catch (Exception e) { Report(e); }
        }

        internal static void Broadcast(string name, object arg)
        {
            foreach (var b in behaviours.ToArray()) if (!b.destroyed && b.awakened) Send(b, name, arg);
        }

        internal static void Quit()
        {
            EngineHost.QuitRequested = true;
            if (quitSent) return;
            quitSent = true;
            Broadcast("OnApplicationQuit", null);
        }

        internal static void Added(MonoBehaviour b)
        {
            behaviours.Add(b);
            if (!b.gameObject.activeInHierarchy) return;
            if (defer > 0) pending.Add(b); else Awaken(b);
        }

        static void Awaken(MonoBehaviour b)
        {
            if (b.awakened || b.destroyed) return;
            b.awakened = true;
            Send(b, "Awake");
            if (b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy && !b.enableSent) { b.enableSent = true; Send(b, "OnEnable"); }
        }

        internal static void EndDefer()
        {
            if (--defer > 0) return;
            while (pending.Count > 0)
            {
                var list = pending.ToArray();
                pending.Clear();
                foreach (var b in list) if (!b.destroyed && b.gameObject.activeInHierarchy) Awaken(b);
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.awakened || !b.gameObject.activeInHierarchy) return;
            if (b.enabledFlag && !b.enableSent) { b.enableSent = true; Send(b, "OnEnable"); }
            else if (!b.enabledFlag && b.enableSent) { b.enableSent = false; Send(b, "OnDisable"); }
        }

        internal static void ActiveChanged(GameObject g)
        {
            bool act = g.activeInHierarchy;
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (act)
                {
                    if (!b.awakened) { if (defer > 0) pending.Add(b); else Awaken(b); }
                    else if (b.enabledFlag && !b.enableSent) { b.enableSent = true; Send(b, "OnEnable"); }
                }
                else
                {
                    if (b.enableSent) { b.enableSent = false; Send(b, "OnDisable"); }
                    StopCoroutines(b);
                }
            }
            foreach (var child in g.transform.children.ToArray())
                if (child.gameObject.selfActive) ActiveChanged(child.gameObject);
        }

        // ---- frame loop ----
        internal static void Step(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            foreach (var p in pollers.ToArray()) p();
            // No FixedUpdate is ever sent here, unlike Unity, which calls it on its fixed
            // timestep; a frame of this stub sends only Start, Update and LateUpdate to
            // behaviours.
            var list = behaviours.ToArray();
            foreach (var b in list)
                if (!b.destroyed && b.awakened && !b.started && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
            foreach (var b in list)
                if (!b.destroyed && b.started && b.isActiveAndEnabled) Send(b, "Update");
            RunCoroutines();
            DG.Tweening.DOTween.Tick(dt);
            foreach (var b in list)
                if (!b.destroyed && b.started && b.isActiveAndEnabled) Send(b, "LateUpdate");
            ProcessDestroys();
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (var c in coroutines) if (c.owner == (object)b) c.done = true;
        }

        static void RunCoroutines()
        {
            for (int i = 0; i < coroutines.Count; i++)
            {
                var c = coroutines[i];
                if (c.done) continue;
                if (c.owner.destroyed) { c.done = true; continue; }
                if (c.Ready()) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static IEnumerator InvokeLater(MonoBehaviour b, string name, float time)
        {
            yield return new WaitForSeconds(time);
            Send(b, name);
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            var due = destroyQueue.FindAll(p => p.Value <= Time.time);
            destroyQueue.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject g)
            {
                var all = new List<GameObject>();
                Gather(g, all);
                foreach (var o in all)
                    foreach (var c in o.components.ToArray())
                        if (c is MonoBehaviour b && b.enableSent) { b.enableSent = false; Send(b, "OnDisable"); }
                foreach (var o in all)
                    foreach (var c in o.components.ToArray())
                        if (c is MonoBehaviour b && b.awakened && !b.destroyed) Send(b, "OnDestroy");
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                foreach (var o in all)
                {
                    foreach (var c in o.components) { c.destroyed = true; if (c is MonoBehaviour b) { behaviours.Remove(b); StopCoroutines(b); } }
                    o.destroyed = true;
                    objects.Remove(o);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                if (c is MonoBehaviour b)
                {
                    if (b.enableSent) { b.enableSent = false; Send(b, "OnDisable"); }
                    if (b.awakened) Send(b, "OnDestroy");
                    behaviours.Remove(b);
                    StopCoroutines(b);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Gather(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var c in g.transform.children.ToArray()) Gather(c.gameObject, all);
        }

        // ---- Instantiate ----
        static readonly HashSet<Type> stateTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static Object Clone(Object original, Transform parent)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var a = original.CloneAsset();
                a.name = original.name + "(Clone)";
                return a;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            defer++;
            try
            {
                var root = CloneTree(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                foreach (var kv in new List<KeyValuePair<Object, Object>>(map))
                    if (kv.Key is Component sc) CopyFields(sc, (Component)kv.Value, map);
                if (parent != null) root.transform.SetParent(parent, false);
                return map[original];
            }
            finally { EndDefer(); }
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { layer = src.layer, tag = src.tag, selfActive = src.selfActive };
            map[src] = g;
            foreach (var c in src.components)
            {
                var nc = c is Transform ? (c is RectTransform ? g.AddComponent<RectTransform>() : g.transform) : g.AddComponent(c.GetType());
                if (c is Transform t) nc.transform.CopyLocal(t);
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(g.transform, false);
            return g;
        }

        static readonly Assembly engine = typeof(Rt).Assembly;

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && !stateTypes.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly != engine && !Serialized(f)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            // A UnityEvent field on the clone is a new empty event, so its persistent listeners
            // are not carried over, whereas Unity's Instantiate copies the listeners set on the
            // original.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
            if (v is Array arr)
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is Object e) copy.SetValue(Remap(e, map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) copy.Add(Remap(e, map));
                return copy;
            }
            // Any other value is shared, not copied: an instance of a plain serializable class, or
            // such an instance inside a copied list or array, is the same object on the original
            // and the clone, whereas Unity's Instantiate gives the clone its own deep copy.
            return v;
        }

        // ---- scenes ----
        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            // The old scenes are destroyed and the new one is built and awakened inside this call,
            // whereas Unity's SceneManager.LoadScene does the switch at the start of the next
            // frame.
            if (mode == LoadSceneMode.Single) foreach (var s in loadedScenes.ToArray()) UnloadScene(s, true);
            var before = new HashSet<GameObject>(objects);
            var prev = buildingScene;
            buildingScene = name;
            defer++;
            try
            {
                try { build(); }
                catch (Exception e) { Report(e); }
                buildingScene = prev;
                if (!loadedScenes.Contains(name)) loadedScenes.Add(name);
                foreach (var g in objects.ToArray())
                    if (!before.Contains(g) && g.transform.parent == null && !g.destroyed) Fill(g, 0);
            }
            finally { buildingScene = prev; EndDefer(); }
        }

        /// <summary>Destroys the scene's root objects (not DontDestroyOnLoad ones) now, or at the end of the frame.</summary>
        internal static bool UnloadScene(string name, bool now)
        {
            if (!loadedScenes.Remove(name)) return false;
            foreach (var g in objects.ToArray())
                if (g.scene == name && g.transform.parent == null && !g.dontDestroy)
                {
                    if (now) DestroyNow(g); else QueueDestroy(g, 0f);
                }
            return true;
        }

        // ---- placeholders ----
        internal static void Fill(GameObject g, int depth)
        {
            var children = g.transform.children.ToArray();
            foreach (var c in g.components.ToArray())
                for (var t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!Serialized(f) || !ReferenceEquals(f.GetValue(c), null)) continue;
                        var v = Placeholder(f.FieldType, f.Name, c.transform, depth);
                        if (v != null) f.SetValue(c, v);
                    }
            foreach (var child in children) Fill(child.gameObject, depth);
        }

        static object Placeholder(Type type, string name, Transform parent, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition) return null;
            // Unity leaves an unassigned object reference null after a scene loads; this stub
            // fills it instead, with a new child GameObject carrying the component, or with a
            // blank asset, as long as the depth is at most 3.
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (depth > 3) return null;
                // The game's own components left unset are prefabs, not live scene objects.
                if (typeof(Component).IsAssignableFrom(type) && type.Assembly != engine) return Asset(type, name);
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    var g = new GameObject(name);
                    g.transform.SetParent(parent, false);
                    var comp = type == typeof(GameObject) ? null : g.AddComponent(type);
                    Fill(g, depth + 1);
                    return comp ?? (object)g;
                }
                return Asset(type, name);
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && type.GetConstructor(Type.EmptyTypes) != null && depth <= 3)
                return Activator.CreateInstance(type);
            return null;
        }

        /// <summary>A blank asset of the given type: a non-component asset, or an asset GameObject (prefab) carrying the component.</summary>
        internal static Object Asset(Type type, string name)
        {
            if (type == typeof(Object)) type = typeof(GameObject);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var g = new GameObject(name, true);
                if (type == typeof(GameObject)) return g;
                var c = g.AddComponent(type);
                if (c is SpriteRenderer sr) sr.sprite = (Sprite)Asset(typeof(Sprite), name);
                return c;
            }
            if (type.IsAbstract) return null;
            var a = (Object)Activator.CreateInstance(type, true);
            a.name = name;
            return a;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        int resumeFrame;
        float resumeTime;
        object waitFor;

        internal bool Ready()
        {
            if (Time.frameCount < resumeFrame || Time.time < resumeTime) return false;
            switch (waitFor)
            {
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        internal void Advance()
        {
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e) { done = true; Rt.Report(e); return; }
            var y = routine.Current;
            resumeFrame = Time.frameCount + 1;
            resumeTime = 0;
            waitFor = null;
            switch (y)
            {
                case WaitForSeconds w: resumeTime = Time.time + w.seconds; break;
                case Coroutine c: waitFor = c; resumeFrame = 0; break;
                case AsyncOperation op: waitFor = op; break;
                case CustomYieldInstruction cy: waitFor = cy; resumeFrame = 0; break;
                case IEnumerator e: waitFor = owner.StartCoroutine(e); resumeFrame = 0; break;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone { get { return done; } }
        internal static AsyncOperation Done() { return new AsyncOperation { done = true }; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return name != null && Rt.loadedScenes.Contains(name); } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Rt.LoadScene(sceneName, mode); }
        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName) { return Rt.UnloadScene(sceneName, true); }
        public static Scene GetSceneByName(string name) { return new Scene { name = Rt.loadedScenes.Contains(name) ? name : null }; }
    }
}
