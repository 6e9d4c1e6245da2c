// Stand-in for UnityEngine (Unity engine): the player loop (lifecycle messages, coroutines, invokes, destroys), Time, and the cloning behind Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static float scaledDelta, accumulator;
        internal static bool inFixedStep;

        // Inside FixedUpdate Unity hands out the fixed step.
        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Inside FixedUpdate this is still the frame's time, already advanced by the whole step;
        /// Unity returns Time.fixedTime there.
        /// </summary>
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            scaledDelta = accumulator = unscaledDeltaTime = time = 0f;
            inFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    // Host: the engine's player loop, driven by the host instead of Unity's native side.
    public static class Engine
    {
        // Host: scene builders by name, in build order; SceneManager.LoadScene runs them.
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        // Host: exceptions thrown by scripts; logged and swallowed as Unity does, kept for tests.
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<GameObject> pending = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int building, tick;
        internal static bool inFrame;
        internal static string pendingScene;

        // Host: runs one frame of dt seconds (unscaled).
        public static void Step(float dt)
        {
            inFrame = true;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            // No Time.maximumDeltaTime clamp is applied: a long dt goes whole into deltaTime, time
            // and the fixed-step catch-up, so a 1 s step at 0.02 runs 50 FixedUpdates, where Unity
            // clamps both.
            Time.scaledDelta = dt * Time.timeScale;
            Time.time += Time.scaledDelta;
            UnityEngine.InputSystem.InputHost.Update();
            tick++;
            foreach (MonoBehaviour b in Behaviours(null, false))
            {
                if (!b.live || b.started) continue;
                b.started = true;
                if (Message(b, "Start", null, false) is IEnumerator routine) b.StartCoroutine(routine);
            }
            Time.accumulator += Time.scaledDelta;
            while (Time.accumulator >= Time.fixedDeltaTime && Time.scaledDelta > 0f)
            {
                Time.accumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Run("FixedUpdate");
                Physics2D.Step();
                Time.inFixedStep = false;
            }
            Run("Update");
            var animators = new List<Animator>();
            foreach (GameObject go in objects)
                if (go.Live)
                    foreach (Component c in go.components)
                        if (c is Animator a) animators.Add(a);
            foreach (Animator a in animators)
                if (a.live) a.Advance(Time.scaledDelta);
            Resume(false);
            foreach (var inv in invokes.ToArray())
                if (Time.time >= inv.due && invokes.Remove(inv) && !inv.owner.destroyed)
                    Message(inv.owner, inv.method, null, false);
            Run("LateUpdate");
            tick++;
            Resume(true);
            foreach (var d in destroys.ToArray())
                if (Time.time >= d.due && destroys.Remove(d)) DestroyNow(d.obj);
            while (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                SceneManager.Load(scene);
            }
            inFrame = false;
        }

        // Host: runs build with waking deferred, as a scene file is read before any Awake; then wakes
        // every new active object in creation order.
        public static void Build(Action build)
        {
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            if (building > 0) return;
            GameObject[] woken = pending.ToArray();
            pending.Clear();
            foreach (GameObject go in woken) Wake(go);
        }

        // Host: turns a built object into an asset that only Instantiate brings to life.
        public static GameObject Prefab(GameObject go)
        {
            go.asset = true;
            return go;
        }

        // Host: forgets everything, as a fresh start of the player.
        public static void Reset()
        {
            // As the player quits: OnDisable and OnDestroy first, so no script keeps a static handler.
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            pending.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Errors.Clear();
            building = tick = 0;
            inFrame = false;
            pendingScene = null;
            Time.Reset();
            Screen.Reset();
            Cursor.Reset();
            Random.Reset();
            PlayerPrefs.Reload();
            Physics2D.Reset();
            SceneManager.Reset();
            UnityEngine.InputSystem.InputHost.Reset();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (building > 0) pending.Add(go);
        }

        // Awake then OnEnable per component, for an object that became active (and its children).
        internal static void Wake(GameObject go)
        {
            if (building > 0)
            {
                pending.Add(go);
                return;
            }
            if (!go.Live) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!go.Live) return;
                if (c.destroyed) continue;
                if (!c.awoken)
                {
                    c.awoken = true;
                    Message(c, "Awake", null, false);
                }
                if (c is Behaviour b && b.enabled && !b.live && go.Live)
                {
                    b.live = true;
                    Message(c, "OnEnable", null, false);
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) Wake(child.gameObject);
        }

        // OnDisable on each enabled component of the object and its children; their coroutines stop.
        static void Disable(GameObject root)
        {
            foreach (GameObject go in Tree(root))
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb) StopCoroutines(mb, null);
                    if (c is Behaviour b && b.live)
                    {
                        b.live = false;
                        Message(c, "OnDisable", null, false);
                    }
                }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was) Wake(go);
            else if (was && !now) Disable(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled && !b.live && b.awoken && b.gameObject.Live)
            {
                b.live = true;
                Message(b, "OnEnable", null, false);
            }
            else if (!b.enabled && b.live)
            {
                b.live = false;
                Message(b, "OnDisable", null, false);
            }
        }

        static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
            return list;
        }

        // Snapshot of the live behaviours that have the message (all live ones when msg is null).
        static List<MonoBehaviour> Behaviours(string msg, bool started)
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                if (go.Live)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour b && b.live && (!started || b.started) && (msg == null || Method(b.GetType(), msg, 0) != null))
                            list.Add(b);
            return list;
        }

        static void Run(string msg)
        {
            foreach (MonoBehaviour b in Behaviours(msg, true))
                if (b.live) Message(b, msg, null, false);
        }

        internal static void BroadcastLevelLoaded(int level)
        {
            foreach (GameObject go in objects.ToArray())
                if (go.Live)
                    foreach (Component c in go.components.ToArray())
                        if (c.awoken) Message(c, "OnLevelWasLoaded", level, true);
        }

        internal static MethodInfo Method(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == args)
                    {
                        found = m;
                        break;
                    }
            return methods[(type, name, args)] = found;
        }

        internal static readonly object None = new object();

        // Calls a message by name (any access, base classes too); a one-argument value is converted
        // to the parameter's type where it differs. Returns the method's result, or None when none.
        internal static object Message(Component c, string name, object value, bool hasValue = true)
        {
            Type t = c.GetType();
            MethodInfo m = (hasValue && value != null ? Method(t, name, 1) : null) ?? Method(t, name, 0) ?? (hasValue ? Method(t, name, 1) : null);
            if (m == null) return None;
            try
            {
                object[] args = Array.Empty<object>();
                if (m.GetParameters().Length == 1)
                {
                    Type p = m.GetParameters()[0].ParameterType;
                    args = new[] { value == null || p.IsInstanceOfType(value) || !(value is IConvertible) ? value : Convert.ChangeType(value, p, CultureInfo.InvariantCulture) };
                }
                return m.Invoke(c, args);
            }
            catch (Exception e)
            {
                Report(e is TargetInvocationException ti ? ti.InnerException : e);
                return null;
            }
        }

        static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine to its next yield; nested enumerators run inline, as Unity does.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator e = co.stack.Peek();
                bool more = false;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Report(ex);
                    co.done = true;
                }
                if (co.done)
                {
                    coroutines.Remove(co);
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    coroutines.Remove(co);
                    return;
                }
                co.frame = Time.frameCount;
                co.tick = tick;
                switch (e.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        co.wait = Coroutine.Wait.Seconds;
                        co.until = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case Coroutine other:
                        co.wait = Coroutine.Wait.Routine;
                        co.waitFor = other;
                        return;
                    default:
                        // Any other yielded value, null included, waits exactly one frame; in
                        // Unity a WaitForFixedUpdate instead waits for the next fixed step.
                        co.wait = Coroutine.Wait.NextFrame;
                        return;
                }
            }
        }

        // After Update: null, WaitForSeconds and finished coroutines; after LateUpdate: end of frame.
        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                bool due = endOfFrame
                    ? co.wait == Coroutine.Wait.EndOfFrame && co.tick < tick
                    : co.wait == Coroutine.Wait.Routine ? co.waitFor.done
                    : co.frame < Time.frameCount && (co.wait == Coroutine.Wait.NextFrame || co.wait == Coroutine.Wait.Seconds && Time.time >= co.until);
                if (due) Advance(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, owner) && (match == null || match(co)))
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, Time.time + time));

        internal static void CancelInvoke(MonoBehaviour owner) => invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));

        internal static void QueueDestroy(Object obj, float t) => destroys.Add((obj, Time.time + t));

        // Destroys now: OnDisable, then OnDestroy on each component that woke, children too.
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject root)
            {
                Disable(root);
                List<GameObject> tree = Tree(root);
                foreach (GameObject go in tree)
                    foreach (Component c in go.components.ToArray())
                        if (c.awoken) Message(c, "OnDestroy", null, false);
                root.transform.Link(null);
                foreach (GameObject go in tree)
                {
                    go.destroyed = true;
                    foreach (Component c in go.components) Forget(c);
                }
                objects.RemoveAll(go => go.destroyed);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) StopCoroutines(mb, null);
                if (c is Behaviour b && b.live)
                {
                    b.live = false;
                    Message(c, "OnDisable", null, false);
                }
                if (c.awoken) Message(c, "OnDestroy", null, false);
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, null);
                CancelInvoke(mb);
            }
        }
    }

    // Instantiate: copies the hierarchy and what Unity serializes, re-pointing inner references.
    static class Cloner
    {
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Copy(src, map);
            clone.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c)
                    foreach (FieldInfo f in Fields(c.GetType()))
                        f.SetValue(pair.Value, CopyValue(f.GetValue(c), map, 0));
            Transform t = clone.transform;
            if (parent != null) t.Link(parent);
            else if (!placed)
            {
                position = src.transform.position;
                rotation = src.transform.rotation;
                placed = true;
            }
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            Engine.Wake(clone);
            return map[original];
        }

        static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform) { tag = src.tag, layer = src.layer, activeSelf = src.activeSelf };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children) Copy(child.gameObject, map).transform.Link(go.transform);
            return go;
        }

        // Fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized],
        // of a serializable type. The stand-in's own components keep their state in auto-properties.
        static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly && f.Name.StartsWith("<");
                    if (marked && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType)) list.Add(f);
                }
            return fieldCache[type] = list;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays or lists whose elements are themselves arrays or lists pass here too, so an
            // int[][] is copied; Unity's serializer skips such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null stays null in the clone; Unity's serializer has no null for a plain field
                // of a [Serializable] class and gives the clone a new default instance.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object inner) ? inner : o;
                case string _:
                    return v;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return na;
                case IList l:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) nl.Add(CopyValue(e, map, depth));
                    return nl;
            }
            Type t = v.GetType();
            // Nested deeper than 7 levels, an object is shared with the original rather than
            // copied; Unity's serializer stops at 10 levels.
            if (t.IsPrimitive || t.IsEnum || depth > 7 || t.Assembly == typeof(Object).Assembly) return v;
            // A [Serializable] struct (already a fresh box) or class copy, its fields copied in turn.
            object copy = t.IsValueType ? v : memberwiseClone.Invoke(v, null);
            foreach (FieldInfo f in Fields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}
