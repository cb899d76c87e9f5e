// Part of the engine stand-in: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = System.Threading.Interlocked.Increment(ref lastId);
        internal bool destroyed;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        internal Object CloneAsset() { var c = (Object)MemberwiseClone(); c.id = System.Threading.Interlocked.Increment(ref lastId); return c; }

        public static void Destroy(Object obj) { Rt.QueueDestroy(obj, 0f); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity applies DontDestroyOnLoad only to root objects and warns for a child. This
            // stub instead marks the root of whatever object it is given, so that root's whole
            // hierarchy is kept.
            if (!ReferenceEquals(go, null)) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Rt.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Rt.Clone(original, parent); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Rt.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            }
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in Rt.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (go is T g) list.Add(g);
                foreach (var c in go.components) if (c is T t && !c.destroyed) list.Add(t);
            }
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true, isAsset, dontDestroy;
        internal string scene;

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            components.Add(new Transform { go = this });
            if (!asset) { scene = Rt.buildingScene; Rt.objects.Add(this); }
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in its tag
        /// list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !selfActive) return false;
                var p = transform.parent;
                return ReferenceEquals(p, null) ? !isAsset : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (was != activeInHierarchy) Rt.ActiveChanged(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type))
            {
                if (!(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                if (type == typeof(RectTransform)) return transform;
            }
            // Creates the component directly and ignores RequireComponent and
            // DisallowMultipleComponent, which Unity honours by adding the required components and
            // refusing a duplicate.
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Rt.Added(mb);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default(T); }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            var t = GetComponent<T>();
            if (t != null) return t;
            foreach (var child in transform.children.ToArray())
            {
                t = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (t != null) return t;
            }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, l, includeInactive);
            return l.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> l, bool inactive)
        {
            if (!inactive && !g.activeInHierarchy) return;
            l.AddRange(g.GetComponents<T>());
            foreach (var c in g.transform.children.ToArray()) Collect(c.gameObject, l, inactive);
        }

        /// <summary>Active objects only; "a/b" matches an object b whose parent is named a ("/a/b": a is a root).</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (var go in Rt.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                var t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 1; i >= (rooted ? 1 : 0); i--)
                {
                    if (t == null || t.gameObject.name != parts[i]) { ok = false; break; }
                    t = t.parent;
                }
                if (ok && (!rooted || t == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go?.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb) Rt.EnabledChanged(mb);
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && !ReferenceEquals(go, null) && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, started, enableSent;

        public Coroutine StartCoroutine(IEnumerator routine) { return Rt.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { Rt.StopCoroutines(this); }
        public void Invoke(string methodName, float time) { StartCoroutine(Rt.InvokeLater(this, methodName, time)); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        /// <summary>Finds a child by name, or by a relative path "a/b".</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, null)) p = null;
            if (p == parentT) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            if (was != gameObject.activeInHierarchy) Rt.ActiveChanged(gameObject);
        }

        List<Transform> Siblings()
        {
            if (parentT != null) return parentT.children;
            return null;
        }
        public int GetSiblingIndex()
        {
            if (parentT != null) return parentT.children.IndexOf(this);
            int i = 0;
            foreach (var g in Rt.objects) { if (g == gameObject) return i; if (g.transform.parentT == null && g.isAsset == gameObject.isAsset) i++; }
            return 0;
        }
        public void SetSiblingIndex(int index)
        {
            var s = Siblings();
            // Root objects have no sibling list in this stub, so their order never changes, while
            // Unity reorders root objects within the scene as well.
            if (s == null) return;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }

        internal void ReplaceWith(Transform t)
        {
            t.go = go; t.lp = lp; t.lr = lr; t.ls = ls; t.parentT = parentT; t.children = children;
            foreach (var c in children) c.parentT = t;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = t;
            go.components[0] = t;
            destroyed = true;
        }
        internal void CopyLocal(Transform src) { lp = src.lp; lr = src.lr; ls = src.ls; }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }
}
