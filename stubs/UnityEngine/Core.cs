// Stand-in for the Unity engine, not the engine: objects, components, transforms and the small
// static services (Time, Screen, Cursor, Resources, Debug, Application) that the scripts call.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [System.NonSerialized] internal bool destroyed;
        [System.NonSerialized] string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Clone(original, null, Vector3.zero, Quaternion.identity, false);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Engine.Clone(original, parent, Vector3.zero, Quaternion.identity, false);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, null, position, rotation, true);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Engine.Clone(original, parent, position, rotation, true);
        }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        /// <summary>
        /// Marks the whole root of a child as kept, while Unity applies this only to root objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { Engine.RootOf(obj).keep = true; }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in Engine.components)
                if (!c.destroyed && c is T found && c.gameObject.activeInHierarchy)
                    return found;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        [System.NonSerialized] internal List<Component> components = new List<Component>();
        [System.NonSerialized] internal bool active = true, isAsset, keep, localPlayer;
        readonly Transform t;
        /// <summary>
        /// Any string is taken as a tag here, while Unity throws for a tag that is not defined in
        /// the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            t = new Transform();
            Engine.Attach(this, t);
            Engine.objects.Add(this);
        }

        public Transform transform { get { return t; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed) return false;
                return t.parent == null ? !isAsset : t.parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
                Engine.Awake(this);
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)System.Activator.CreateInstance(typeof(T), true);
            Engine.Attach(this, c);
            if (activeInHierarchy)
                Engine.Awake(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (!c.destroyed && c is T r) return r;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T r) list.Add(r);
            return list.ToArray();
        }
        // Itself first, then its active children, depth first.
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in t.children)
            {
                if (!child.gameObject.active) continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        // "/A/B" walks from an active root and, as a stand-in liberty, through inactive objects
        // below it; a plain name finds an active object anywhere.
        public static GameObject Find(string name)
        {
            if (name.StartsWith("/"))
            {
                string[] parts = name.Substring(1).Split(new[] { '/' }, 2);
                GameObject any = null;
                foreach (GameObject go in Engine.objects)
                {
                    if (go.destroyed || go.t.parent != null || go.name != parts[0] || !go.activeInHierarchy) continue;
                    Transform found = parts.Length == 1 ? go.t : go.t.Find(parts[1]);
                    if (found == null) continue;
                    if (found.gameObject.activeInHierarchy) return found.gameObject;
                    if (any == null) any = found.gameObject;
                }
                return any;
            }
            foreach (GameObject go in Engine.objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects)
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.objects)
                if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        [System.NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [System.NonSerialized] internal bool awakened, started;

        public void Invoke(string methodName, float time) { Engine.AddTimer(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddTimer(this, methodName, time, repeatRate); }
    }

    public class Transform : Component, IEnumerable
    {
        [System.NonSerialized] internal Transform parentT;
        [System.NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentT; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }
        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

        public bool IsChildOf(Transform p)
        {
            for (Transform x = this; x != null; x = x.parentT)
                if (x == p) return true;
            return false;
        }

        // Finds by path through inactive children too.
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.children)
                    if (!c.destroyed && c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class HideInInspector : System.Attribute { }

    public static class Time
    {
        public const float fixedStep = 0.02f;
        public static int frameCount;
        /// <summary>
        /// Every frame lasts exactly 0.02 here, while Unity's deltaTime follows real frame time.
        /// </summary>
        public static float deltaTime { get { return fixedStep; } }
        /// <summary>
        /// Time here is counted from frames, so 50 frames give 1.0, unlike Unity's clock.
        /// </summary>
        public static float time { get { return (float)(frameCount * (double)fixedStep); } }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 × 1080 that code may overwrite, unlike Unity, where width and height are
        /// read-only and follow the window.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Application
    {
        // Read by the loop's caller (stand-in only).
        public static bool quitRequested;
        /// <summary>
        /// Only sets the flag, unlike Unity, where the player closes.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes straight to the console, not to Unity's log.
        /// </summary>
        public static void Log(object message) { System.Console.WriteLine(message); }
    }

    public static class Resources
    {
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }
        // Stand-in only: registers a prefab under its Resources path.
        public static void Register(string path, GameObject prefab)
        {
            Engine.MakePrefab(prefab);
            assets[path] = prefab;
        }
        internal static void Clear() { assets.Clear(); }
    }
}
