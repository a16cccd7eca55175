// Stand-in for the Unity engine (not Unity's code): the player loop. A host program (the example,
// the tests) builds objects, then runs frames with Host.Frame and feeds input with Host's setters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> PendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        internal static readonly List<Action<float>> Tickers = new List<Action<float>>();

        public static int FrameCount { get; private set; }

        /// <summary>Runs one frame: Start, Update, Invokes, coroutines, then the due Destroys.</summary>
        public static void Frame(float dt)
        {
            FrameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            // Unlike Unity's player loop, this frame sends no FixedUpdate or LateUpdate, and
            // activating or enabling sends no OnEnable or OnDisable. The loop itself only sends
            // Awake, Start, Update, invoked methods, coroutine steps, OnDestroy and, through Quit,
            // OnApplicationQuit.
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (!Live(mb) || mb.started) continue;
                mb.started = true;
                Call(mb, "Start", null);
            }
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (Live(mb) && mb.started) Call(mb, "Update", null);
            foreach (Action<float> tick in Tickers.ToArray()) tick(dt);
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.destroyed) continue;
                for (int i = 0; i < mb.invokes.Count; i++)
                {
                    KeyValuePair<string, float> inv = mb.invokes[i];
                    mb.invokes[i] = new KeyValuePair<string, float>(inv.Key, inv.Value - dt);
                }
                foreach (KeyValuePair<string, float> inv in mb.invokes.Where(i => i.Value <= 0f).ToList())
                {
                    mb.invokes.Remove(inv);
                    if (!mb.destroyed) Call(mb, inv.Key, null);
                }
                foreach (Coroutine co in mb.coroutines.ToArray())
                {
                    if (mb.destroyed || !mb.gameObject.activeInHierarchy) break;
                    co.Tick(dt);
                }
                mb.coroutines.RemoveAll(c => c.done);
            }
            for (int i = 0; i < PendingDestroys.Count; i++)
                PendingDestroys[i] = new KeyValuePair<Object, float>(PendingDestroys[i].Key, PendingDestroys[i].Value - dt);
            foreach (KeyValuePair<Object, float> d in PendingDestroys.Where(p => p.Value <= 0f).ToList())
            {
                PendingDestroys.Remove(d);
                DestroyNow(d.Key);
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames of 1/30 s for the given time.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += dt) Frame(dt);
        }

        /// <summary>The application quits: OnApplicationQuit on every live behaviour.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (Live(mb)) Call(mb, "OnApplicationQuit", null);
        }

        /// <summary>Destroys every object and forgets assets, time and input: a new empty scene.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            Objects.Clear();
            Behaviours.Clear();
            PendingDestroys.Clear();
            Assets.Clear();
            Tickers.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Input.Clear();
        }

        /// <summary>Marks an object and its children as an asset (a prefab): not in the scene.</summary>
        public static GameObject Asset(GameObject go)
        {
            go.asset = true;
            return go;
        }

        /// <summary>Makes an asset loadable with Resources.Load(path), as the project's assets would be.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) Asset(go);
            Assets[path] = asset;
        }

        public static void SetMouse(Vector2 position) { Input.mousePosition = new Vector3(position.x, position.y, 0f); }

        /// <summary>A mouse button goes down at the point during the next frame.</summary>
        public static void Click(Vector2 position, int button = 0)
        {
            SetMouse(position);
            Input.down.Add(button);
        }

        public static void Touch(Vector2 position, TouchPhase phase)
        {
            Input.touchList.Add(new Touch { position = position, phase = phase, fingerId = Input.touchList.Count });
        }

        /// <summary>Everything that is active in the scene, in creation order.</summary>
        public static IEnumerable<GameObject> ActiveObjects()
        {
            return Objects.Where(g => g.activeInHierarchy).ToList();
        }

        /// <summary>Every object of the scene, active or not.</summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            return Objects.ToList();
        }

        private static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy; }

        internal static void Added(MonoBehaviour mb)
        {
            Behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy) Awake(mb);
        }

        private static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake", null);
        }

        internal static void Activated(GameObject go)
        {
            foreach (Transform child in go.transform.Children())
                if (child.gameObject.activeSelf) Activated(child.gameObject);
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (go.activeInHierarchy) Awake(mb);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>()) mb.StopAllCoroutines();
            foreach (Transform child in go.transform.Children()) Deactivated(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            PendingDestroys.Add(new KeyValuePair<Object, float>(obj, t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) Gone(mb);
                return;
            }
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            foreach (Transform child in go.transform.Children().ToList()) DestroyNow(child.gameObject);
            go.destroyed = true;
            foreach (Component comp in go.components)
            {
                comp.destroyed = true;
                if (comp is MonoBehaviour mb) Gone(mb);
            }
            go.transform.SetParent(null);
            Objects.Remove(go);
        }

        private static void Gone(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            mb.invokes.Clear();
            Behaviours.Remove(mb);
            if (mb.awoken) Call(mb, "OnDestroy", null);
        }

        internal static RectTransform MakeRect(GameObject go)
        {
            var rect = new RectTransform();
            Transform old = go.transform;
            rect.CopyFrom(old);
            go.components[go.components.IndexOf(old)] = rect;
            rect.gameObject = go;
            go.transform = rect;
            return rect;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            Methods[key] = found;
            return found;
        }

        /// <summary>Calls a message (a method found by name, private ones included) on a component.</summary>
        internal static bool Call(Component c, string name, object value)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            try
            {
                object result = m.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb && (name == "Start")) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            GameObject clone = CloneTree(original, parent, map);
            foreach (KeyValuePair<object, object> pair in map.ToList())
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            clone.name = original.name + "(Clone)";
            if (clone.activeInHierarchy) Activated(clone);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(original.name, original.transform is RectTransform);
            go.active = false;
            go.tag = original.tag;
            go.layer = original.layer;
            go.transform.CopyFrom(original.transform);
            go.transform.SetParent(parent, false);
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (copy is MonoBehaviour mb) Behaviours.Add(mb);
                map[c] = copy;
            }
            foreach (Transform child in original.transform.Children()) CloneTree(child.gameObject, go.transform, map);
            go.active = original.activeSelf;
            return go;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
            for (Type t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                // Unlike Unity's Instantiate, which copies only serialized fields, this copies
                // every instance field not marked NonSerialized, private ones and auto-property
                // backing fields included. A clone therefore starts with the original's runtime
                // state.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(dst, Remap(f.GetValue(src), map));
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Events.UnityEventBase ev) return ev.Copy();
            // Only generic lists whose item type is an Object type get a fresh list with remapped
            // items. Arrays, other lists and other reference-type values are handed over as the
            // same instance, so the clone and the original share them. Unity gives the clone its
            // own copy of serialized arrays, lists and classes.
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        internal static string PersistentDataPath()
        {
            // Unity derives persistentDataPath from the platform and the project settings. Here
            // the GAME_DATA_PATH environment variable, or else a fixed folder under local
            // application data, decides the path, and the folder is created on every call.
            string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "match3");
            Directory.CreateDirectory(path);
            return path;
        }
    }

}
