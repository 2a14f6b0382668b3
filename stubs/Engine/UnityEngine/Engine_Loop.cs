// Stand-in for the engine's player loop: the live objects, the MonoBehaviour lifecycle, coroutines,
// Invoke, delayed Destroy, simulated time and the hand-over of other threads' work to the main
// thread between frames. The player (stubs/Player) and the tests drive it with Frame().
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine_Loop
    {
        /// <summary>Game time that one frame adds to Time.time.</summary>
        public static float FrameStep = 0.05f;
        /// <summary>Real milliseconds that each frame waits for work from other threads.</summary>
        public static int NetworkMomentMs = 2;
        /// <summary>Real milliseconds that the next frame waits instead once a request went out (AwaitReply).</summary>
        public static int ReplyWaitMs = 500;
        private static bool _awaitingReply;

        /// <summary>
        /// A request went out (a connection, a message to a server): the next frame waits for the
        /// first answer a little longer, so that game time does not run ahead of the network.
        /// </summary>
        public static void AwaitReply() => _awaitingReply = true;

        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly HashSet<Behaviour> Awoken = new HashSet<Behaviour>();
        private static readonly HashSet<Behaviour> Enabled = new HashSet<Behaviour>();
        private static readonly HashSet<Behaviour> Started = new HashSet<Behaviour>();
        private static readonly List<Coroutine> Routines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> Doomed = new List<(Object, float)>();
        private static readonly List<Invocation> Invocations = new List<Invocation>();
        private static readonly BlockingCollection<Action> MainThread = new BlockingCollection<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static int _suspended;
        internal static bool InEndOfFrame;

        private class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
            public float Repeat;
        }

        /// <summary>Runs on the main thread between frames, in the order posted.</summary>
        public static void Post(Action action) => MainThread.Add(action);

        /// <summary>Destroys every object (OnDisable, OnDestroy) and forgets all state: a new, empty player.</summary>
        public static void Reset()
        {
            // The scene's objects go first, then those kept across loads, as when the player quits;
            // root by root, children first, as a scene change destroys them.
            foreach (var root in Roots().OrderBy(r => r._dontDestroy).ToList())
                Guard(() => DestroyNow(root));
            foreach (var g in Objects.ToList())
            {
                g._destroyed = true;
                foreach (var c in g._components) c._destroyed = true;
            }
            Objects.Clear(); Awoken.Clear(); Enabled.Clear(); Started.Clear();
            Routines.Clear(); Doomed.Clear(); Invocations.Clear();
            while (MainThread.TryTake(out _)) { }
            GUILayout.Drawn.Clear();
            // A new player has heard nothing yet and holds no key.
            Engine_Settings.Heard.Clear();
            Input.Keys.Clear();
            Time.Reset();
        }

        internal static void Register(GameObject g) => Objects.Add(g);

        public static IEnumerable<GameObject> LiveObjects() => Objects.Where(g => !g._destroyed).ToList();
        public static IEnumerable<GameObject> Roots() => LiveObjects().Where(g => g.transform.parent == null);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var g in LiveObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (var c in g._components.ToList())
                    if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        /// <summary>While suspended, new objects get no Awake or OnEnable until Wake is called.</summary>
        public static void Suspend() => _suspended++;
        public static void Resume() => _suspended--;

        /// <summary>Awake and OnEnable for every active behaviour under these objects that has not had them.</summary>
        public static void Wake(IEnumerable<GameObject> roots)
        {
            var all = roots.SelectMany(r => r.transform.FindInTree<Behaviour>(false)).ToList();
            foreach (var b in all) if (b.isActiveAndEnabled) Awake(b);
            foreach (var b in all) if (b.isActiveAndEnabled && !b._destroyed) Enable(b);
        }

        private static void Awake(Behaviour b)
        {
            if (!Awoken.Add(b)) return;
            Call(b, "Awake");
        }

        private static void Enable(Behaviour b)
        {
            if (b._destroyed || !b.isActiveAndEnabled || !Enabled.Add(b)) return;
            Call(b, "OnEnable");
        }

        private static void Disable(Behaviour b)
        {
            if (!Enabled.Remove(b)) return;
            // Switching a behaviour's enabled flag off also ends its coroutines in this stub; in
            // Unity, disabling a MonoBehaviour leaves its coroutines running, and only
            // deactivating its GameObject or destroying it stops them.
            if (b is MonoBehaviour mb) StopAllCoroutines(mb);
            Call(b, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (_suspended > 0 || c.gameObject._isAsset || !(c is Behaviour b) || !b.isActiveAndEnabled) return;
            Awake(b);
            Enable(b);
        }

        internal static void ActiveChanged(GameObject g, bool wasActive)
        {
            if (g._isAsset || _suspended > 0) return;
            bool now = g.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Wake(new[] { g });
            else
                foreach (var b in g.transform.FindInTree<Behaviour>(true).ToList()) Disable(b);
        }

        internal static void EnabledChanged(Behaviour b, bool was)
        {
            if (b.gameObject == null || b.gameObject._isAsset || _suspended > 0) return;
            if (b.isActiveAndEnabled && !was) { Awake(b); Enable(b); }
            else if (!b.isActiveAndEnabled && was) Disable(b);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject._dontDestroy = true;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null)) return;
            Doomed.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var child in g.transform._children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in g._components.ToList()) DestroyComponent(c);
                g.transform._parent?._children.Remove(g.transform);
                g._destroyed = true;
                Objects.Remove(g);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                Disable(b);
                if (Awoken.Remove(b)) Call(b, "OnDestroy");
                Started.Remove(b);
                Invocations.RemoveAll(i => i.Owner == b);
            }
            c._destroyed = true;
        }

        /// <summary>
        /// A copy of the object's GameObject and all under it, components and field values included;
        /// references inside the copied tree point at the copies, as in the engine.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, bool keepRoot)
        {
            if (original is GameObject || original is Component)
            {
                var source = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Suspend();
                GameObject copy;
                try
                {
                    copy = CloneTree(source, map);
                    copy.name = source.name + "(Clone)";
                    foreach (var pair in map.ToList())
                        if (pair.Value is Component comp && !(comp is Transform)) Remap(comp, map);
                    if (parent != null) copy.transform.SetParent(parent, false);
                }
                finally { Resume(); }
                if (copy.activeInHierarchy) Wake(new[] { copy });
                return (Object)map[original];
            }
            var asset = (Object)MemberwiseCloneOf(original);
            asset._destroyed = false;
            return asset;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            var t = copy.transform;
            var st = source.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.position = st.position; t.localScale = st.localScale;
            t.localRotation = st.localRotation; t.rotation = st.rotation;
            if (st is RectTransform sr && t is RectTransform r)
            {
                r.anchoredPosition = sr.anchoredPosition; r.sizeDelta = sr.sizeDelta;
                r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.pivot = sr.pivot;
            }
            foreach (var c in source._components.Skip(1))
            {
                if (c._destroyed) continue;
                var cc = (Component)MemberwiseCloneOf(c);
                copy.Attach(cc);
                cc.name = copy.name;
                map[c] = cc;
            }
            foreach (var child in st._children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform._parent = t;
                t._children.Add(cg.transform);
            }
            return copy;
        }

        private static object MemberwiseCloneOf(object o) =>
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);

        private static void Remap(Component c, Dictionary<object, object> map)
        {
            for (var type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.DeclaringType.Assembly == typeof(Object).Assembly && f.FieldType.IsValueType) continue;
                    f.SetValue(c, CopyValue(f.GetValue(c), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return value;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(arr.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
                case Events.UnityEventBase e:
                    var wired = (Events.UnityEventBase)e.Clone();
                    wired.Retarget(o => o is Object u && map.TryGetValue(u, out var c) ? c : o);
                    return wired;
                case ICloneable cl when value.GetType().Assembly == typeof(Object).Assembly: return cl.Clone();
                default: return value;
            }
        }

        // ---- messages ----

        private static MethodInfo Find(Type type, string name)
        {
            lock (Methods)
            {
                if (Methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name);
                return Methods[(type, name)] = m;
            }
        }

        /// <summary>Calls a message method by name if the script has it; an exception is logged and the frame goes on.</summary>
        public static void Call(Component c, string name, params object[] args)
        {
            if (!(c is MonoBehaviour)) return;
            var m = Find(c.GetType(), name);
            if (m == null) return;
            try
            {
                var ps = m.GetParameters();
                var result = m.Invoke(c, ps.Length == 0 ? null : args.Take(ps.Length).ToArray());
                if (result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        internal static void SendMessage(GameObject g, string method, object value)
        {
            foreach (var c in g._components.ToList()) Call(c, method, value);
        }

        /// <summary>Calls the message on every live, enabled behaviour (OnLevelWasLoaded, OnApplicationFocus…).</summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (var b in FindObjects(typeof(MonoBehaviour), false).Cast<Behaviour>().ToList())
                if (b.isActiveAndEnabled) Call(b, name, args);
        }

        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (routine == null) { co.Done = true; return co; }
            Routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, object which)
        {
            foreach (var co in Routines.Where(r => r.Owner == owner && !r.Done))
                if (ReferenceEquals(co, which) || (which is IEnumerator e && co.Stack.Contains(e))
                    || (which is string s && co.Stack.Last().GetType().Name.Contains("<" + s + ">")))
                    co.Done = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in Routines.Where(r => r.Owner == owner)) co.Done = true;
        }

        private static void Step(Coroutine co)
        {
            while (!co.Done)
            {
                var top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.Done = true; return; }
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) co.Done = true;
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Wait = current;
                co.WaitFrame = Time.frameCount;
                co.WaitAtEnd = InEndOfFrame;
                // WaitForSecondsRealtime is timed by simulated game time here, exactly like
                // WaitForSeconds; in Unity it counts unscaled real time, independent of the time
                // scale.
                co.ResumeAt = current is WaitForSeconds w ? Time.time + w.Seconds
                    : current is WaitForSecondsRealtime wr ? Time.time + wr.Seconds : 0f;
                return;
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.Wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame && (co.WaitFrame < Time.frameCount || !co.WaitAtEnd);
                case CustomYieldInstruction c:
                    return !endOfFrame && !c.keepWaiting;
                case Coroutine other:
                    return !endOfFrame && other.Done;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                default:
                    return !endOfFrame && co.WaitFrame < Time.frameCount && Time.time >= co.ResumeAt;
            }
        }

        private static void RunRoutines(bool endOfFrame)
        {
            foreach (var co in Routines.ToList())
            {
                if (co.Done) continue;
                if (co.Owner == null || !co.Owner.gameObject.activeInHierarchy) { co.Done = true; continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
            Routines.RemoveAll(r => r.Done);
        }

        // ---- invoke ----

        internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat) =>
            Invocations.Add(new Invocation { Owner = owner, Method = method, At = Time.time + delay, Repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            Invocations.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            Invocations.Any(i => i.Owner == owner && i.Method == method);

        // ---- the frame ----

        /// <summary>
        /// One frame: the network's moment and its queued work, Start, Update, coroutines, Invoke,
        /// LateUpdate, OnGUI, end-of-frame coroutines, then the destroys that are due.
        /// </summary>
        public static void Frame()
        {
            var wait = _awaitingReply ? ReplyWaitMs : NetworkMomentMs;
            _awaitingReply = false;
            if (MainThread.TryTake(out var first, wait))
            {
                Guard(first);
                while (MainThread.TryTake(out var next)) Guard(next);
            }
            Time.Advance(FrameStep);

            foreach (var b in Enabled.ToList())
                if (!b._destroyed && b.isActiveAndEnabled && Started.Add(b)) Call(b, "Start");

            foreach (var b in Enabled.ToList())
                if (!b._destroyed && b.isActiveAndEnabled && Started.Contains(b)) Call(b, "Update");

            RunRoutines(false);

            foreach (var i in Invocations.Where(x => x.At <= Time.time).ToList())
            {
                if (i.Repeat >= 0) i.At += Math.Max(i.Repeat, FrameStep); else Invocations.Remove(i);
                if (i.Owner != null && i.Owner.isActiveAndEnabled) Call(i.Owner, i.Method);
            }
            Tick?.Invoke();

            foreach (var b in Enabled.ToList())
                if (!b._destroyed && b.isActiveAndEnabled && Started.Contains(b)) Call(b, "LateUpdate");

            GUI_Pass();

            InEndOfFrame = true;
            try { RunRoutines(true); }
            finally { InEndOfFrame = false; }

            foreach (var d in Doomed.Where(x => x.at <= Time.time).ToList())
            {
                Doomed.Remove(d);
                DestroyNow(d.obj);
            }
        }

        /// <summary>One OnGUI pass over the started behaviours; GUILayout records what it lays out.</summary>
        public static void GUI_Pass()
        {
            GUILayout.Drawn.Clear();
            foreach (var b in Enabled.ToList())
                if (!b._destroyed && b.isActiveAndEnabled && Started.Contains(b)) Call(b, "OnGUI");
        }

        /// <summary>Work that packages (tweens, animations, loads) do once a frame, after coroutines.</summary>
        public static event Action Tick;

        /// <summary>Runs frames until this much game time has passed.</summary>
        public static void Run(float seconds)
        {
            var end = Time.time + seconds;
            while (Time.time < end - 1e-4f) Frame();
        }

    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        internal object Wait;
        internal int WaitFrame;
        internal bool WaitAtEnd;
        internal float ResumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            if (routine != null) Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSecondsRealtime(float time) { Seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// This stub's Frame calls no FixedUpdate, and Ready has no case for this yield, so it falls to
    /// the default case and resumes like a null yield on the next frame's coroutine pass; in Unity
    /// it resumes after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        /// <summary>
        /// Complete does not check this, so setting it to false holds nothing back in this stub; in
        /// Unity, false keeps a scene load at progress 0.9 with isDone false until it is set to
        /// true again.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// A handler added after Complete has run is never called in this stub; in Unity, a handler
        /// registered on an operation that has already completed is called at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
