// Stand-in for the Unity engine, not the engine: the player loop, scenes, prefabs, Instantiate
// and Destroy. Engine itself is stand-in only: the host calls it to load scenes and run frames.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Timer> timers = new List<Timer>();
        static List<Object> toDestroy = new List<Object>();
        static Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        // Every exception a callback threw, as printed (stand-in only, for the host's checks).
        public static List<string> errors = new List<string>();

        public static void AddScene(string name, System.Action build) { scenes[name] = build; }

        // Unloads every root object not kept with DontDestroyOnLoad, then builds the scene.
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.isAsset && !go.keep && go.transform.parent == null)
                    DestroyNow(go);
            Compact();
            scenes[name]();
        }

        // A prefab is an object that the scene does not hold.
        public static void MakePrefab(GameObject go) { go.isAsset = true; }

        // Clears the scene, the assets and the engine's state between runs.
        public static void Reset()
        {
            foreach (GameObject go in objects) go.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            timers.Clear();
            toDestroy.Clear();
            scenes.Clear();
            errors.Clear();
            Resources.Clear();
            Time.frameCount = 0;
            Input.Reset();
            GUI.labels.Clear();
            Physics.Reset();
            NetworkManager.ResetAll();
            Application.quitRequested = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Frame();
        }
        public static void RunSeconds(float seconds) { Run(Mathf.CeilToInt(seconds / Time.fixedStep - 0.001f)); }

        /// <summary>
        /// Sends Start, Update and OnGUI only, each once per frame; Unity also sends FixedUpdate
        /// and LateUpdate, and can call OnGUI several times in one frame.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            Input.NextFrame();
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in Newest())
                {
                    if (!b.awakened || b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    any = true;
                    Send(b, "Start");
                }
                if (!any) break;
            }
            foreach (MonoBehaviour b in Newest())
                if (b.started && b.isActiveAndEnabled) Send(b, "Update");
            RunTimers();
            // Rigidbodies move and trigger messages go out after every Update of the frame,
            // whereas Unity runs its physics step and trigger messages before Update.
            Physics.Step();
            NetworkBehaviour.RunHooks();
            GUI.labels.Clear();
            foreach (MonoBehaviour b in Newest())
                if (b.started && b.isActiveAndEnabled) Send(b, "OnGUI");
            foreach (Object o in toDestroy.ToArray())
                DestroyNow(o);
            toDestroy.Clear();
            Compact();
            NetworkManager.FinishConnect();
        }

        // Unity leaves the order open; here the newest component goes first.
        static List<MonoBehaviour> Newest()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            for (int i = components.Count - 1; i >= 0; i--)
                if (components[i] is MonoBehaviour b && !b.destroyed) list.Add(b);
            return list;
        }

        static void RunTimers()
        {
            foreach (Timer t in timers.ToArray())
            {
                if (t.owner.destroyed) { timers.Remove(t); continue; }
                if (t.due > Time.time + 1e-4) continue;
                if (t.repeat < 0) timers.Remove(t);
                else t.due += t.repeat;
                Send(t.owner, t.method);
            }
        }

        internal static void AddTimer(MonoBehaviour owner, string method, float time, float repeat)
        {
            timers.Add(new Timer { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }

        // Calls a message by name, private ones too, as Unity does; an exception is printed and
        // the loop goes on.
        public static void Send(Component target, string method, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), method, args.Length);
            if (m != null) Call(target, m, args);
        }

        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
        }

        internal static void Report(System.Exception e)
        {
            errors.Add(e.ToString());
            System.Console.WriteLine(e);
        }

        internal static MethodInfo Find(System.Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount) { found = m; break; }
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
            if (!(c is Transform)) components.Add(c);
        }

        // Awake for each component that first becomes active in the hierarchy.
        internal static void Awake(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.awakened || b.destroyed) continue;
                b.awakened = true;
                // No OnEnable follows Awake here, while Unity sends OnEnable to an enabled
                // behaviour right after its Awake.
                Send(b, "Awake");
                if (b is NetworkBehaviour nb) nb.Snapshot();
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (go.activeInHierarchy) Awake(child.gameObject);
        }

        internal static GameObject RootOf(Object o)
        {
            Transform t = o is GameObject go ? go.transform : ((Component)o).transform;
            while (t.parent != null) t = t.parent;
            return t.gameObject;
        }

        internal static void Destroy(Object obj)
        {
            if (obj && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        /// <summary>
        /// Destroying here sends no OnDisable or OnDestroy message, unlike Unity, which sends
        /// OnDestroy to each destroyed MonoBehaviour; this holds for scene unloads too.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj is Component c)
            {
                if (c is Transform) return;
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject go = (GameObject)obj;
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToArray())
                DestroyNow(child.gameObject);
            go.transform.SetParent(null, false);
            go.destroyed = true;
            foreach (Component comp in go.components) comp.destroyed = true;
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            timers.RemoveAll(t => t.owner.destroyed);
        }

        // Instantiate: copies the whole hierarchy and the components' serialized fields; a
        // reference into the copied hierarchy points to its copy.
        internal static T Clone<T>(T original, Transform parent, Vector3 position, Quaternion rotation, bool world) where T : Object
        {
            GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> copied = new List<Component>();
            GameObject copy = CopyTree(src, map, copied);
            copy.name = src.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (world)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            foreach (Component c in copied)
                CopyFields(c, (Component)map[c], map);
            Awake(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<Component> copied)
        {
            GameObject go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.active = src.active;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)System.Activator.CreateInstance(c.GetType(), true);
                Attach(go, n);
                map[c] = n;
                copied.Add(c);
            }
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, map, copied).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (System.Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (typeof(IDictionary).IsAssignableFrom(f.FieldType) || typeof(System.Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object n) ? n : o;
            if (value is UnityEventBase e)
                return e.Clone(map);
            if (value is System.Array array)
            {
                System.Array copy = System.Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)System.Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
