// The stand-in's player loop (what the Unity player does between frames): lifecycle messages, the frame
// loop, coroutines, Invoke and delayed Destroy. The host and the tests drive it with Step/Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Unscaled seconds that one frame lasts.</summary>
        public static float frameStep = 0.02f;
        public static bool quitRequested;
        /// <summary>While true, new GameObjects are assets (prefabs): they get no messages until instantiated.</summary>
        public static bool buildingAssets;
        static bool loading;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> endOfFrame = new List<Action>();
        static float fixedAccumulator;

        /// <summary>Forgets every object, routine and pending call, and resets time (for a fresh start).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); routines.Clear(); invocations.Clear(); destroyQueue.Clear(); endOfFrame.Clear();
            quitRequested = false; buildingAssets = false; loading = false; fixedAccumulator = 0f;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            SceneManagement.SceneManager.Reset();
            Debug.errorCount = 0;
            lock (Debug.history) Debug.history.Clear();
        }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed && g.InScene).ToArray(); }

        /// <summary>Makes a prefab: an object outside the scene that only Instantiate brings in.</summary>
        public static GameObject Asset(GameObject go) { go.transform.root.gameObject.isAsset = true; return go; }

        /// <summary>Builds a scene: messages wait until the builder is done, then Awake and OnEnable run in order.</summary>
        public static void Build(Action builder)
        {
            bool was = loading;
            loading = true;
            try { builder(); }
            finally { loading = was; }
            if (!was) foreach (GameObject go in SceneObjects()) if (go.activeInHierarchy) Activated(go, false);
        }

        // ---- Lifecycle
        internal static void ComponentAdded(Component c)
        {
            if (loading) return;
            Wake(c);
        }

        internal static void Activated(GameObject go) { if (!loading) Activated(go, true); }
        static void Activated(GameObject go, bool subtree)
        {
            foreach (Component c in go.components.ToArray()) Wake(c);
            if (subtree)
                foreach (Transform child in go.transform.children.ToArray())
                    if (child.gameObject.activeSelf) Activated(child.gameObject, true);
        }

        static void Wake(Component c)
        {
            if (c.destroyed || !c.owner.activeInHierarchy || !c.owner.InScene) return;
            if (!c.awakened)
            {
                c.awakened = true;
                if (c is MonoBehaviour) Message(c, "Awake");
            }
            var b = c as Behaviour;
            if (b != null && b.enabled && !c.enableCalled && !c.destroyed && c.owner.activeInHierarchy)
            {
                c.enableCalled = true;
                if (c is MonoBehaviour) Message(c, "OnEnable");
            }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Sleep(c);
            foreach (Transform child in go.transform.children.ToArray()) Deactivated(child.gameObject);
        }

        static void Sleep(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                if (c is MonoBehaviour) Message(c, "OnDisable");
            }
            if (c is MonoBehaviour) StopAllCoroutines((MonoBehaviour)c);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.owner == null || loading) return;
            if (b.enabled) Wake(b);
            else if (b.enableCalled)
            {
                b.enableCalled = false;
                if (b is MonoBehaviour) Message(b, "OnDisable");
            }
        }

        // ---- Destroy
        internal static void QueueDestroy(Object obj, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                // Destroying a Transform here destroys its whole GameObject; Unity refuses
                // instead, logging an error that the Transform component cannot be destroyed and
                // leaving the object in place.
                if (comp is Transform) { DestroyNow(comp.owner); return; }
                DestroyComponent(comp);
                comp.owner.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Sleep(c);
            if (c.awakened && c is MonoBehaviour) Message(c, "OnDestroy");
            c.destroyed = true;
            invocations.RemoveAll(i => i.owner == c);
            var d = c as IDestroyListener;
            if (d != null) d.OnDestroyed();
        }

        /// <summary>Destroys every scene object that DontDestroyOnLoad did not keep.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
        }

        // ---- The frame loop
        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.BeginFrame(frameStep);
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            float fixedStep = Time.fixedDeltaTime > 0f ? Time.fixedDeltaTime : 0.02f;
            while (fixedAccumulator >= fixedStep - 1e-6f)
            {
                fixedAccumulator -= fixedStep;
                Time.inFixedStep = true;
                EachBehaviour("FixedUpdate");
                Physics.Simulate(fixedStep);
                Time.inFixedStep = false;
                RunStarts();
            }
            EachBehaviour("Update");
            RunRoutines(false);
            RunInvocations();
            EachBehaviour("LateUpdate");
            RunRoutines(true);
            foreach (Action a in endOfFrame.ToArray()) { endOfFrame.Remove(a); Safely(a); }
            RunDestroys();
            SceneManagement.SceneManager.Update();
            Input.EndFrame();
        }

        /// <summary>Runs frames until Application.Quit, or the given number of frames (0: no limit).</summary>
        public static int Run(int maxFrames)
        {
            int frames = 0;
            while (!quitRequested && (maxFrames <= 0 || frames < maxFrames)) { Step(); frames++; }
            return frames;
        }

        /// <summary>Runs frames until the condition holds; false when the frame limit came first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void RunSeconds(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - 1e-5f) Step();
        }

        internal static void AtEndOfFrame(Action a) { endOfFrame.Add(a); }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started || !b.awakened) continue;
                b.started = true;
                object r = Message(b, "Start");
                if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r, null);
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.InScene && go.activeInHierarchy)
                    foreach (Component c in go.components)
                    {
                        var b = c as MonoBehaviour;
                        if (b != null && b.enabled && !b.destroyed) list.Add(b);
                    }
            return list;
        }

        static void EachBehaviour(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && !b.destroyed && b.enabled && b.owner.activeInHierarchy) Message(b, message);
        }

        static void RunDestroys()
        {
            foreach (var pair in destroyQueue.ToArray())
            {
                if (pair.Value > Time.time + 1e-6f) continue;
                destroyQueue.Remove(pair);
                DestroyNow(pair.Key);
            }
        }

        // ---- Messages by name (private methods included, as Unity finds them)
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            methodCache[key] = m;
            return m;
        }

        internal static object Message(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name, 0);
            return m == null ? null : Call(c, m, new object[0]);
        }

        /// <summary>Calls a method by name with its value, or without one where there is no value or no such parameter.</summary>
        internal static object CallMethod(Component c, string name, object value)
        {
            MethodInfo none = FindMethod(c.GetType(), name, 0), one = FindMethod(c.GetType(), name, 1);
            if (one != null && (value != null || none == null)) return Call(c, one, new[] { value });
            return none == null ? null : Call(c, none, new object[0]);
        }

        internal static void SendToObject(GameObject go, string name, object value)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed)
                {
                    MethodInfo m = FindMethod(c.GetType(), name, 1);
                    if (m != null) Call(c, m, new[] { value });
                }
        }

        static object Call(Component c, MethodInfo m, object[] args)
        {
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Safely(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- Coroutines
        class Routine
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public IEnumerator root;
            public string methodName;
            public object wait;
            public float until;
            public int frame;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var handle = new Coroutine();
            // A null routine gives an already finished handle here; Unity's
            // StartCoroutine(IEnumerator) throws a NullReferenceException for a null routine.
            if (routine == null) { handle.done = true; return handle; }
            var r = new Routine { owner = owner, handle = handle, root = routine, methodName = methodName };
            r.stack.Push(routine);
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                handle.done = true;
                return handle;
            }
            routines.Add(r);
            Advance(r);
            return handle;
        }

        static void Advance(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(r); return; }
                if (r.handle.done) return;
                if (!more) { r.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { r.stack.Push((IEnumerator)y); continue; }
                r.wait = y;
                r.frame = Time.frameCount;
                if (y is WaitForSeconds) r.until = Time.time + ((WaitForSeconds)y).seconds;
                else if (y is WaitForSecondsRealtime) r.until = Time.unscaledTime + ((WaitForSecondsRealtime)y).seconds;
                else if (y is Coroutine && ((Coroutine)y).done) continue;
                else if (y is AsyncOperation && ((AsyncOperation)y).isDone) continue;
                return;
            }
            Finish(r);
        }

        static void Finish(Routine r)
        {
            r.handle.done = true;
            routines.Remove(r);
        }

        static bool Ready(Routine r, bool endOfFrame)
        {
            object w = r.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= r.frame) return false;
            if (w is WaitForSeconds) return Time.time >= r.until - 1e-5f;
            if (w is WaitForSecondsRealtime) return Time.unscaledTime >= r.until - 1e-5f;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            return true;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.handle.done) continue;
                if (r.owner.destroyed || !r.owner.owner.activeInHierarchy) { Finish(r); continue; }
                if (r.wait is IEnumerator) continue;
                if (Ready(r, endOfFrame)) Advance(r);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine handle)
        {
            foreach (Routine r in routines.Where(x => x.owner == owner && x.handle == handle).ToArray()) Finish(r);
        }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Routine r in routines.Where(x => x.owner == owner && x.root == routine).ToArray()) Finish(r);
        }
        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Routine r in routines.Where(x => x.owner == owner && x.methodName == methodName).ToArray()) Finish(r);
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in routines.Where(x => x.owner == owner).ToArray()) Finish(r);
        }

        // ---- Invoke (scaled time, by method name)
        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due, repeat;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { owner = owner, method = method, due = Time.time + Mathf.Max(time, 0f), repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invocations.Any(i => i.owner == owner && (method == null || i.method == method));
        }
        static void RunInvocations()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (!invocations.Contains(i) || i.due > Time.time + 1e-5f) continue;
                if (i.owner.destroyed) { invocations.Remove(i); continue; }
                if (i.repeat > 0f) i.due += i.repeat; else invocations.Remove(i);
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
                if (m != null) Call(i.owner, m, new object[0]);
                else Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }
    }

    /// <summary>Stand-in components that need to know when they are destroyed.</summary>
    internal interface IDestroyListener { void OnDestroyed(); }
}
