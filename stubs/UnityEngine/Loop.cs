// Stand-in for Unity's player loop and Time (UnityEngine): lifecycle messages looked up on the
// most derived type, FixedUpdate every fixedDeltaTime of game time, Update and LateUpdate each
// frame of 1/30 s, coroutines, Invoke, delayed Destroy, and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// The frame loop that a host (or a test) drives: Frame() runs one frame of 1/30 s,
    /// Run(seconds) as many frames as fit.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Every frame in this stub advances time by exactly this amount, unlike Unity, where a
        /// frame's delta follows the real clock.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        static readonly List<Component> components = new List<Component>();
        static readonly HashSet<Component> awake = new HashSet<Component>(ReferenceEqualityComparer.Instance);
        static readonly HashSet<Component> started = new HashSet<Component>(ReferenceEqualityComparer.Instance);
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Raised after the fixed-step messages, once per physics step.</summary>
        public static event Action<float> PhysicsStep;

        /// <summary>Raised at the end of each frame (the host loads scenes asked for here).</summary>
        public static event Action EndOfFrame;

        public static bool InFrame { get; private set; }

        internal static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name)] = m;
        }

        internal static void Send(object target, string message, params object[] args)
        {
            var m = Find(target.GetType(), message, args.Length);
            if (m == null) return;
            object r;
            try
            {
                r = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError($"{message} of {target}: {e.InnerException}");
                return;
            }
            // Any message that returns an enumerator is run as a coroutine in this stub, whereas
            // Unity reports an error when Update, FixedUpdate or LateUpdate is written as one.
            if (r is IEnumerator e2 && target is MonoBehaviour mb) StartCoroutine(mb, e2);
        }

        internal static void Register(Component c) => components.Add(c);
        internal static bool IsAwake(Component c) => awake.Contains(c);

        internal static void Awaken(Component c)
        {
            if (c.destroyed) return;
            if (awake.Add(c)) Send(c, "Awake");
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
        }

        /// <summary>Runs Awake and OnEnable on everything that is now active under the object.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (var g in root.Subtree().ToList())
                if (g.activeInHierarchy)
                    foreach (var c in g.components.ToList())
                        Awaken(c);
        }

        internal static void Deactivate(Behaviour b)
        {
            if (b.enabled && awake.Contains(b)) Send(b, "OnDisable");
            // Disabling a behaviour stops its coroutines in this stub, unlike Unity, where setting
            // enabled to false leaves them running and only deactivating or destroying the
            // GameObject stops them.
            coroutines.RemoveAll(co => co.owner == (object)b);
        }

        static bool Live(Component c) => !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        static void TryStart(Component c)
        {
            if (awake.Contains(c) && started.Add(c)) Send(c, "Start");
        }

        static void Broadcast(string message)
        {
            foreach (var c in components.ToList())
                if (Find(c.GetType(), message, 0) != null && Live(c))
                {
                    TryStart(c);
                    if (Live(c)) Send(c, message);
                }
        }

        static void StartPending()
        {
            foreach (var c in components.ToList())
                if (Live(c)) TryStart(c);
        }

        public static void Frame()
        {
            InFrame = true;
            StartPending();
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            var dt = FrameTime * Time.timeScale;
            var target = Time.time + dt;
            while (Time.fixedTime + Time.fixedDeltaTime <= target + 1e-5f && Time.timeScale > 0)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.time = Time.fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                PhysicsStep?.Invoke(Time.fixedDeltaTime);
                Resume(co => co.waitingFor is WaitForFixedUpdate);
            }
            Time.time = target;
            Time.deltaTime = dt;
            Time.frameCount++;
            Broadcast("Update");
            foreach (var inv in invokes.Where(i => Time.time >= i.at).ToList())
            {
                invokes.Remove(inv);
                if (inv.target) Send(inv.target, inv.method);
            }
            Resume(co => co.yieldFrame < Time.frameCount && Ready(co));
            Broadcast("LateUpdate");
            Resume(co => co.waitingFor is WaitForEndOfFrame);
            foreach (var d in destroys.Where(d => Time.time >= d.at).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            InFrame = false;
            EndOfFrame?.Invoke();
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = Mathf.CeilToInt(seconds / FrameTime - 1e-3f); i < n; i++) Frame();
        }

        static bool Ready(Coroutine co) => co.waitingFor switch
        {
            null => true,
            WaitForSeconds _ => Time.time >= co.resumeAt,
            Coroutine other => other.done,
            WaitForEndOfFrame _ => false,
            WaitForFixedUpdate _ => false,
            _ => true
        };

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToList())
                if (coroutines.Contains(co) && ready(co)) Advance(co);
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError($"coroutine of {co.owner}: {e}");
                    more = false;
                    co.stack.Clear();
                }
                if (!more)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = top.Current;
                co.yieldFrame = Time.frameCount;
                if (top.Current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                // This stub logs a warning where Unity logs this case as an error; both return
                // null.
                Debug.LogWarning($"Coroutine couldn't be started because {owner.name} is inactive");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner) =>
            coroutines.RemoveAll(co => co.owner == (object)owner);

        internal static void Invoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, Time.time + delay));
        internal static void CancelInvoke(MonoBehaviour target) => invokes.RemoveAll(i => i.target == (object)target);

        internal static void Destroy(Object obj, float delay)
        {
            if (obj) destroys.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var g in go.Subtree().Reverse().ToList())
                {
                    foreach (var c in g.components.ToList()) DestroyComponent(c, g.activeInHierarchy);
                    g.destroyed = true;
                    GameObject.all.Remove(g);
                }
                go.transform.Detach();
            }
            else if (obj is Component c && !(c is Transform)) DestroyComponent(c, c.gameObject.activeInHierarchy);
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (active && c is Behaviour b) Deactivate(b);
            if (awake.Contains(c)) Send(c, "OnDestroy");
            c.destroyed = true;
            components.Remove(c);
            awake.Remove(c);
            started.Remove(c);
            if (c is MonoBehaviour m)
            {
                StopCoroutines(m);
                CancelInvoke(m);
            }
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }

        /// <summary>Destroys every root object not kept by DontDestroyOnLoad (a scene change), or all of them (a new start).</summary>
        public static void UnloadScene(bool everything = false)
        {
            foreach (var g in GameObject.all.Where(g => g.transform.parent == null && (everything || !g.keepOnLoad)).ToList())
                DestroyNow(g);
        }
    }

    /// <summary>
    /// Instantiate: clones a GameObject with its children and components. Serialized fields are
    /// copied (all fields of the stand-in engine types), and references into the original
    /// hierarchy are pointed at the clone.
    /// </summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = original as GameObject ?? ((Component)original).gameObject;
            var clone = CloneTree(root, map);
            clone.name = root.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            if (clone.activeInHierarchy) EngineLoop.Activate(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject g, Dictionary<object, object> map)
        {
            var c = new GameObject(g.name, g.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            c.SetActive(false);
            map[g] = c;
            map[g.transform] = c.transform;
            c.layer = g.layer;
            c.tag = g.tag;
            foreach (var comp in g.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(comp.GetType(), true);
                c.Attach(copy);
                map[comp] = copy;
            }
            foreach (var child in g.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(c.transform, false);
            if (g.activeSelf) c.SetActiveQuiet();
            return c;
        }

        static bool Engine(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!Engine(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (Copy(f.GetValue(from), map, depth, out var v)) f.SetValue(to, v);
                }
        }

        static bool Copy(object v, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out var mapped)) result = mapped;
                return true;
            }
            if (depth > 10 || v is Delegate) return false;
            var type = v.GetType();
            if (v is Array a)
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (Copy(a.GetValue(i), map, depth + 1, out var e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                    copy.Add(Copy(item, map, depth + 1, out var e) ? e : null);
                result = copy;
                return true;
            }
            if (type.IsValueType || type.IsSerializable || Engine(type))
            {
                var copy = type.IsValueType ? RuntimeHelpers.GetUninitializedObject(type) : Create(type);
                CopyFields(v, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }

        static object Create(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }
}
