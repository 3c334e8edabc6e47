// Stand-in for the Unity engine (UnityEngine): MonoBehaviour messages, coroutines, Invoke, Time, Debug and the
// host's frame driver EngineLoop (stand-in only). Messages are found by reflection and called as Unity calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [EngineLink] internal bool awoken, started, onEnableCalled;

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Messages.Send(this, "Awake");
            }
            if (enabled && !onEnableCalled && !destroyed && go.activeInHierarchy)
            {
                onEnableCalled = true;
                Messages.Send(this, "OnEnable");
            }
        }

        // The GameObject became inactive (or this is destroyed): OnDisable, and its coroutines stop.
        internal void Deactivate()
        {
            if (onEnableCalled)
            {
                onEnableCalled = false;
                Messages.Send(this, "OnDisable");
            }
            StopAllCoroutines();
        }

        internal void EnabledChanged()
        {
            if (enabled)
            {
                if (awoken && go.activeInHierarchy) Activate();
            }
            else if (onEnableCalled)
            {
                onEnableCalled = false;
                Messages.Send(this, "OnDisable");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Messages.Find(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!CanStart()) return null;
            return Begin((IEnumerator)m.Invoke(this, null), methodName);
        }

        bool CanStart()
        {
            if (!destroyed && go != null && go.activeInHierarchy) return true;
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return false;
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null || !CanStart()) return null;
            var c = new Coroutine { owner = this, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            EngineLoop.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in EngineLoop.coroutines) if ((object)c.owner == this && c.methodName == methodName) c.done = true;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in EngineLoop.coroutines) if ((object)c.owner == this && c.routine == routine) c.done = true;
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (var c in EngineLoop.coroutines) if ((object)c.owner == this) c.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.invokes.Add(new EngineLoop.PendingInvoke { owner = this, method = methodName, time = Time.time + time, tick = EngineLoop.tick });
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.invokes.RemoveAll(pending => (object)pending.owner == this && pending.method == methodName);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool done;
        public bool isDone => done;
        /// <summary>
        /// Only 0 or 1 here; Unity reports partial progress while an operation runs.
        /// </summary>
        public float progress => done ? 1f : 0f;
        internal void Complete() { done = true; }
        internal static AsyncOperation Completed()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitUntil;
        internal int yieldTick;
        internal bool done;

        internal Coroutine() { }

        internal bool Ready
        {
            get
            {
                switch (waitFor)
                {
                    case WaitForSeconds _: return Time.time >= waitUntil;
                    case AsyncOperation op: return op.isDone;
                    case Coroutine c: return c.done;
                    default: return true;
                }
            }
        }

        // Runs to the next yield; a yielded IEnumerator runs as a child that the parent waits for.
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator child)
                {
                    stack.Push(child);
                    continue;
                }
                waitFor = current;
                yieldTick = EngineLoop.tick;
                if (current is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                return;
            }
        }
    }

    // stand-in only: the host's frame driver
    public static class EngineLoop
    {
        internal sealed class PendingInvoke
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float time;
            internal int tick;
        }

        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object obj, float time)>();
        // Frames started so far: what a coroutine yielded in this frame waits for the next one.
        internal static int tick;

        public static int frameCount { get; private set; }
        public static bool quitRequested { get; internal set; }

        // Runs one frame: Start, FixedUpdate, Update, coroutines and Invokes, LateUpdate, then the due destroys.
        public static void Frame(float deltaTime = 1f / 60f)
        {
            tick++;
            // Unlike Unity, deltaTime has no maximumDeltaTime cap.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            var behaviours = components.OfType<MonoBehaviour>().ToArray();
            foreach (var mb in behaviours)
                if (!mb.started && Live(mb))
                {
                    mb.started = true;
                    if (Messages.Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }
            // FixedUpdate runs once per Frame call whatever deltaTime is, unlike Unity, which runs
            // it zero or more times a frame to keep to its fixed timestep.
            Send(behaviours, "FixedUpdate");
            Send(behaviours, "Update");
            RunCoroutines();
            RunInvokes();
            Send(behaviours, "LateUpdate");
            RunDestroys();
            frameCount++;
        }

        // Forgets every object, coroutine and Invoke; Time back to 0 (for tests).
        public static void Reset()
        {
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            tick = 0;
            frameCount = 0;
            quitRequested = false;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Resources.ClearCache();
            UI.Selectable.allSelectables.Clear();
            EventSystems.EventSystem.current = null;
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.go.activeInHierarchy;

        static void Send(MonoBehaviour[] behaviours, string message)
        {
            foreach (var mb in behaviours)
                if (mb.started && Live(mb)) Messages.Send(mb, message);
        }

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (c.yieldTick < tick && c.Ready) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.tick >= tick || Time.time < inv.time) continue;
                invokes.Remove(inv);
                if (inv.owner.destroyed) continue;
                var m = Messages.Find(inv.owner.GetType(), inv.method);
                if (m != null) Messages.Call(inv.owner, m, null);
                else Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        static void RunDestroys()
        {
            for (int round = 0; round < 10; round++)
            {
                var due = pendingDestroys.Where(p => p.time <= Time.time).ToList();
                if (due.Count == 0) return;
                pendingDestroys.RemoveAll(p => p.time <= Time.time);
                foreach (var p in due) if (!p.obj.destroyed) p.obj.DestroyNow();
            }
        }
    }

    // Finds and calls the engine's messages (any visibility, declared in the class or a base class), cached per type.
    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
            cache[(type, name)] = m;
            return m;
        }

        // SendMessage: a method with one parameter that takes value, else one without parameters.
        internal static MethodInfo FindForValue(Type type, string name, object value)
        {
            MethodInfo noArg = null;
            for (var t = type; t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(Declared))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) noArg = noArg ?? m;
                    else if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value)) return m;
                }
            return noArg;
        }

        internal static object Send(object target, string name)
        {
            var m = Find(target.GetType(), name);
            return m == null ? null : Call(target, m, null);
        }

        // An exception in a message is logged and the caller goes on.
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        /// <summary>
        /// Output goes to standard output; a null message prints an empty line where Unity logs
        /// Null, and warnings and errors carry a text prefix instead of Unity's log type.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message?.ToString());
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception)
            => Console.WriteLine("Exception: " + exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
    }
}
