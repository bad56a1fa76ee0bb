// Stand-in for the Unity engine's player loop: the world of objects, the frame order, and the host's controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static readonly List<string> Log = new List<string>();
        public static bool QuitRequested;
        public static string LoadedLevel;
        /// <summary>Levels the engine can load by name: Application.LoadLevel/LoadLevelAsync builds the
        /// named level's scene (under BeginLoad/EndLoad) once the old scene's objects have gone. A name
        /// not registered loads an empty level. Cleared by Reset.</summary>
        public static readonly Dictionary<string, Action> Levels = new Dictionary<string, Action>();

        public static void Reset() => Engine.Reset();
        public static void BeginLoad() => Engine.loading++;
        public static void EndLoad()
        {
            if (Engine.loading > 0) Engine.loading--;
            if (Engine.loading > 0) return;
            foreach (var b in Engine.behaviours.ToArray()) Engine.Activate(b);
        }
        public static GameObject MakePrefab(GameObject go)
        {
            bool was = go.activeInHierarchy && go.InScene;
            if (go.transform.parent != null) go.transform.AttachTo(null);
            if (was) Engine.DeactivateTree(go);
            MarkPrefab(go.transform);
            return go;
        }
        static void MarkPrefab(Transform t)
        {
            t.gameObject._prefab = true;
            foreach (var c in t._children) MarkPrefab(c);
        }
        public static void Step(float dt = 0.02f) => Engine.Step(dt);
        public static void Run(float seconds, float dt = 0.02f)
        {
            double end = Engine.time + seconds;
            while (Engine.time + 1e-5 < end) Engine.Step(dt);
        }
        public static void PressKey(KeyCode key) => Input._next.Add(key);
        public static void SetScreen(int width, int height) { Screen._width = width; Screen._height = height; }
        public static void SetPlatform(RuntimePlatform platform) => Application._platform = platform;
        public static void AnswerGuiButton(string label) => GUI._answers.Add(label);
        public static void Collide(GameObject a, GameObject b)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
                foreach (var c in self._components.ToArray())
                    if (c is MonoBehaviour mb && !mb._destroyed)
                        Messages.Call(mb, "OnCollisionEnter", new Collision(other), true, out _);
        }
        public static void Quit()
        {
            // Only OnApplicationQuit is sent here. Unity then goes on to disable and destroy the
            // scene's objects, calling OnDisable and OnDestroy, which this stub never does on
            // quit.
            foreach (var b in Engine.behaviours.ToArray())
                if (b is MonoBehaviour mb && !mb._destroyed && mb._go.InScene) Engine.Call(mb, "OnApplicationQuit");
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        static readonly List<(AsyncOperation op, string level)> levelOps = new List<(AsyncOperation, string)>();
        internal static int loading;
        internal static double time;
        internal static float deltaTime = 0.02f;
        internal static int frame;
        static double fixedAcc;
        static int seq;
        internal static readonly Stopwatch realClock = Stopwatch.StartNew();

        internal static void Reset()
        {
            foreach (var go in objects)
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroys.Clear(); levelOps.Clear();
            loading = 0; time = 0; frame = 0; fixedAcc = 0; deltaTime = 0.02f;
            Input._next.Clear(); Input._now.Clear();
            GUI._answers.Clear();
            lock (EngineHost.Log) EngineHost.Log.Clear();
            EngineHost.QuitRequested = false;
            EngineHost.LoadedLevel = null;
            EngineHost.Levels.Clear();
            Screen.ResetDefaults();
            Application._platform = RuntimePlatform.WindowsPlayer;
            UnityEngine.Analytics.Analytics.Events.Clear();
        }

        internal static int Register(GameObject go) { objects.Add(go); return ++seq; }
        internal static void RegisterBehaviour(Behaviour b) { b._seq = ++seq; behaviours.Add(b); }

        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
        {
            foreach (var go in objects.ToArray())
                if (go.InScene && (includeInactive || go.activeInHierarchy)) yield return go;
        }

        // ----- life cycle -----
        internal static void Call(Behaviour b, string method)
        {
            if (!(b is MonoBehaviour mb)) return;
            System.Reflection.MethodInfo m = null;
            foreach (var x in Messages.Find(mb.GetType(), method)) if (x.GetParameters().Length == 0) { m = x; break; }
            if (m == null) return;
            object r;
            try { r = m.Invoke(m.IsStatic ? null : mb, null); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
            if (r is IEnumerator en && !mb._destroyed) mb.StartCoroutine(en);
        }

        internal static void Activate(Behaviour b)
        {
            if (loading > 0 || b._destroyed || b._go == null || !b._go.InScene || !b._go.activeInHierarchy) return;
            if (!b._awoken)
            {
                b._awoken = true;
                Call(b, "Awake");
                if (b._destroyed || !b._go.activeInHierarchy) return;
            }
            if (b._enabled && !b._onEnabled)
            {
                b._onEnabled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void Deactivate(Behaviour b)
        {
            if (!b._onEnabled) return;
            b._onEnabled = false;
            Call(b, "OnDisable");
        }

        internal static void HierarchyActivationChanged(GameObject go, bool was)
        {
            if (!go.InScene) return;
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) ActivateTree(go); else DeactivateTree(go);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy || !go.InScene) return;
            foreach (var c in go._components.ToArray()) if (c is Behaviour b) Activate(b);
            foreach (var ch in go.transform._children.ToArray()) ActivateTree(ch.gameObject);
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (var c in go._components.ToArray()) if (c is Behaviour b) Deactivate(b);
            StopCoroutinesOf(go);
            foreach (var ch in go.transform._children.ToArray()) DeactivateTree(ch.gameObject);
        }

        static void StopCoroutinesOf(GameObject go)
        {
            foreach (var c in coroutines) if (c._owner._go == go) c._stopped = true;
        }

        static bool Live(Behaviour b) => !b._destroyed && b._go != null && b._go.activeInHierarchy && b._go.InScene;
        static bool Running(Behaviour b) => b is MonoBehaviour && b._started && b._onEnabled && Live(b);

        // ----- coroutines -----
        internal static void Advance(Coroutine c)
        {
            while (true)
            {
                if (c.Over) return;
                var top = c._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.Over) return;
                if (!moved)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator inner) { c._stack.Push(inner); continue; }
                if (cur is Coroutine child && child.Over) continue;
                c._wait = cur;
                c._waitFrame = inStep ? frame : frame - 1; // outside a frame, the next Step is already a later frame
                if (cur is WaitForSeconds w) c._waitUntil = time + w.m_Seconds;
                if (cur is WWW) c._realDeadline = realClock.Elapsed.TotalSeconds + 15.0;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c._finished = true;
            foreach (var w in coroutines.ToArray())
                if (!w.Over && ReferenceEquals(w._wait, c)) Advance(w);
        }

        static bool Ready(Coroutine c)
        {
            switch (c._wait)
            {
                case null: return frame > c._waitFrame;
                case WaitForSeconds _: return time + 1e-5 >= c._waitUntil && frame > c._waitFrame;
                case WaitForEndOfFrame _: return false;
                case WWW www:
                    if (!www.isDone)
                    {
                        double left = c._realDeadline - realClock.Elapsed.TotalSeconds;
                        // Waiting on a WWW here blocks the whole frame for up to 15 real seconds
                        // counted from the yield. Unity never blocks a frame for it; it just
                        // checks isDone again on each later frame. Once the deadline has passed,
                        // this stub also only checks isDone.
                        if (left > 0) www.WaitDone(TimeSpan.FromSeconds(left));
                    }
                    return www.isDone;
                case AsyncOperation op: return op.isDone;
                case Coroutine ch: return ch.Over;
                default: return frame > c._waitFrame;
            }
        }

        static bool OwnerLive(Coroutine c)
        {
            var o = c._owner;
            return !o._destroyed && o._go != null && o._go.activeInHierarchy;
        }

        // ----- the frame -----
        static bool inStep;
        internal static void Step(float dt)
        {
            if (inStep) throw new InvalidOperationException("EngineHost.Step called from inside a frame");
            inStep = true;
            deltaTime = dt;
            Input._now.Clear(); Input._now.UnionWith(Input._next); Input._next.Clear();
            try
            {
                foreach (var b in behaviours.ToArray())
                    if (b is MonoBehaviour && !b._started && b._onEnabled && Live(b)) { b._started = true; Call(b, "Start"); }

                fixedAcc += dt;
                // Every fixed step that fits in the accumulated time runs, with no cap, while
                // Unity limits the catch-up with Time.maximumDeltaTime. With a fixed step of 0.02,
                // for example, Step(1f) here runs 50 rounds of FixedUpdate in a single frame.
                while (fixedAcc >= Time.fixedDeltaTime - 1e-6)
                {
                    fixedAcc -= Time.fixedDeltaTime;
                    foreach (var b in behaviours.ToArray()) if (Running(b)) Call(b, "FixedUpdate");
                }

                foreach (var b in behaviours.ToArray()) if (Running(b)) Call(b, "Update");

                foreach (var c in coroutines.ToArray())
                {
                    if (c.Over) continue;
                    if (!OwnerLive(c)) { c._stopped = true; continue; }
                    if (Ready(c)) Advance(c);
                }

                foreach (var b in behaviours.ToArray()) if (b._onEnabled && Live(b)) b.EngineUpdate();

                foreach (var b in behaviours.ToArray()) if (Running(b)) Call(b, "LateUpdate");
                // OnGUI is called once per frame here, whereas Unity calls it several times a
                // frame, once for each GUI event such as layout and repaint.
                foreach (var b in behaviours.ToArray()) if (Running(b)) Call(b, "OnGUI");

                foreach (var c in coroutines.ToArray())
                {
                    if (c.Over || !(c._wait is WaitForEndOfFrame)) continue;
                    if (!OwnerLive(c)) { c._stopped = true; continue; }
                    Advance(c);
                }

                var due = destroys.FindAll(d => d.due <= time + 1e-5);
                destroys.RemoveAll(d => d.due <= time + 1e-5);
                foreach (var d in due) DestroyNow(d.obj);
                var loads = levelOps.ToArray();
                levelOps.Clear();
                foreach (var (op, level) in loads)
                {
                    if (EngineHost.Levels.TryGetValue(level, out Action build))
                    {
                        EngineHost.BeginLoad();
                        try { build(); }
                        finally { EngineHost.EndLoad(); }
                    }
                    op._done = true;
                }

                coroutines.RemoveAll(c => c.Over);
                behaviours.RemoveAll(b => b._destroyed);
                objects.RemoveAll(o => o._destroyed);
            }
            finally
            {
                Input._now.Clear();
                time += dt;
                frame++;
                inStep = false;
            }
        }

        // ----- destruction and levels -----
        internal static void ScheduleDestroy(Object obj, float t) => destroys.Add((obj, time + Math.Max(0f, t)));

        internal static void DestroyNow(Object o)
        {
            if (o._destroyed) return;
            switch (o)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    Collect(go, all);
                    foreach (var g in all) foreach (var c in g._components.ToArray()) if (c is Behaviour b) Deactivate(b);
                    foreach (var g in all) foreach (var c in g._components.ToArray()) if (c is Behaviour b && b._awoken && !b._destroyed) Call(b, "OnDestroy");
                    foreach (var g in all)
                    {
                        StopCoroutinesOf(g);
                        foreach (var c in g._components) c._destroyed = true;
                        g._destroyed = true;
                    }
                    go.transform.AttachTo(null);
                    behaviours.RemoveAll(b => b._destroyed);
                    objects.RemoveAll(x => x._destroyed);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is Behaviour cb)
                    {
                        Deactivate(cb);
                        if (cb._awoken) Call(cb, "OnDestroy");
                        behaviours.Remove(cb);
                        foreach (var co in coroutines) if (co._owner == (object)cb) co._stopped = true;
                    }
                    comp._destroyed = true;
                    comp._go?._components.Remove(comp);
                    break;
                default:
                    o._destroyed = true;
                    break;
            }
        }
        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var ch in go.transform._children) Collect(ch.gameObject, all);
        }

        internal static AsyncOperation LoadLevel(string name)
        {
            EngineHost.LoadedLevel = name;
            // The root objects are unloaded for any name, registered or not. Unity instead refuses
            // a level that is not in the build, logs an error and keeps the current scene.
            foreach (var go in objects.ToArray())
                if (go.InScene && go.transform._parent == null && !go._keepOnLoad) ScheduleDestroy(go, 0f);
            var op = new AsyncOperation();
            levelOps.Add((op, name));
            return op;
        }
    }
}
