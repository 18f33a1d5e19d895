// Stand-in for the engine's player loop, driven by the host: Awake when a component is added,
// Start once before its first Update, Update each frame on enabled components of active objects,
// coroutines, tweens and EveryUpdate, Destroy at the end of the frame and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, double due)> destroyQueue = new List<(Object, double)>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int? sceneToLoad;
        internal static double now;

        /// <summary>Builds the scene of the given index; the host registers it.</summary>
        public static Action<int> sceneBuilder;
        /// <summary>Exceptions thrown by scripts during frames; the engine logs them and goes on.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        public static IEnumerable<GameObject> Objects => objects.ToList();

        /// <summary>Runs frames of the given length until the game time has advanced by seconds.</summary>
        public static void Run(float seconds, float frame = 1f / 60f)
        {
            for (double end = now + seconds - frame / 2; now < end;) { Frame(frame); }
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            now += deltaTime;
            Time.frameCount++;
            var due = nextFrame.ToList();
            nextFrame.Clear();
            due.ForEach(Guard);
            var current = behaviours.ToList();
            foreach (var b in current.Where(b => !b.started && Runs(b))) {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in current.Where(b => b.started && Runs(b))) { Call(b, "Update"); }
            Guard(UniRx.Observable.Tick);
            foreach (var c in coroutines.ToList()) {
                // Only destruction ends a coroutine here; Unity also stops the coroutines of a
                // behaviour when its object is deactivated.
                if (c.owner.destroyed || c.done) { coroutines.Remove(c); continue; }
                if (!c.atEndOfFrame && c.startFrame != Time.frameCount && now >= c.waitUntil && (c.waitFor == null || c.waitFor.done)) { Step(c); }
            }
            Guard(() => DG.Tweening.DOTween.Tick(deltaTime));
            foreach (var c in coroutines.Where(c => c.atEndOfFrame).ToList()) {
                c.atEndOfFrame = false;
                Step(c);
            }
            Input.EndFrame();
            foreach (var entry in destroyQueue.Where(e => e.due <= now).ToList()) {
                destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
            if (sceneToLoad is int index) {
                sceneToLoad = null;
                Clear();
                sceneBuilder?.Invoke(index);
            }
        }

        /// <summary>Destroys every object, coroutine and tween at once and starts the clock again.</summary>
        public static void Reset()
        {
            Clear();
            sceneToLoad = null;
            exceptions.Clear();
            now = 0;
        }

        static void Clear()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) { DestroyNow(go); }
            coroutines.Clear();
            destroyQueue.Clear();
            nextFrame.Clear();
            DG.Tweening.DOTween.KillAll();
        }

        internal static void LoadScene(int index) { sceneToLoad = index; }

        /// <summary>Runs the action at the start of the next frame, as a service answers later.</summary>
        internal static void NextFrame(Action action) => nextFrame.Add(action);

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>
        /// Awake, Start and Update are the messages sent by this loop; Unity also sends OnEnable,
        /// OnDisable, OnDestroy and others.
        /// </summary>
        internal static void Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var method)) {
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            if (method == null) { return; }
            Guard(() => {
                if (method.Invoke(b, null) is IEnumerator routine) { b.StartCoroutine(routine); }
            });
        }

        static void Guard(Action action)
        {
            try {
                action();
            } catch (Exception e) {
                Report(e);
            }
        }

        static void Report(Exception e)
        {
            var inner = e is TargetInvocationException t ? t.InnerException : e;
            exceptions.Add(inner);
            Debug.LogError(inner);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine to its next yield: null waits a frame, WaitForSeconds game time,
        // WaitForEndOfFrame the end of this frame, a nested routine or coroutine its end.
        static void Step(Coroutine c)
        {
            c.startFrame = Time.frameCount;
            try {
                while (c.stack.Count > 0) {
                    var top = c.stack.Peek();
                    if (!top.MoveNext()) { c.stack.Pop(); continue; }
                    switch (top.Current) {
                        case IEnumerator nested: c.stack.Push(nested); continue;
                        case WaitForSeconds wait: c.waitUntil = now + wait.seconds - 1e-6; return;
                        case WaitForEndOfFrame _: c.atEndOfFrame = true; return;
                        case Coroutine other: c.waitFor = other; return;
                        default: return;
                    }
                }
            } catch (Exception e) {
                c.stack.Clear();
                Report(e);
            } finally {
                c.done = c.stack.Count == 0;
            }
        }

        internal static void Destroy(Object target, float delay)
        {
            if ((object)target != null) { destroyQueue.Add((target, now + delay)); }
        }

        static void DestroyNow(Object target)
        {
            if (target.destroyed) { return; }
            if (target is GameObject go) {
                foreach (var child in go.transform.children.ToList()) { DestroyNow(child.gameObject); }
                go.transform.SetParent(null, false);
                // No OnDestroy is called on the removed behaviours here; Unity calls it on each
                // one whose object was once active.
                foreach (var c in go.components) { Remove(c); }
                objects.Remove(go);
                foreach (var d in go.disposeOnDestroy) { d.Dispose(); }
            } else if (target is Component c && !(c is Transform)) {
                c.gameObject.components.Remove(c);
                Remove(c);
            }
            target.destroyed = true;
        }

        static void Remove(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b) { behaviours.Remove(b); }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double waitUntil;
        internal bool atEndOfFrame, done;
        internal int startFrame;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Time
    {
        public static float deltaTime;
        public static int frameCount;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is rebuilt at the end of the frame, through EngineLoop.sceneBuilder.</summary>
        public static void LoadScene(int sceneBuildIndex) => EngineLoop.LoadScene(sceneBuildIndex);
    }
}
