// Stand-in for Unity's player loop (Unity engine): steps frames in game time and sends
// Awake, OnEnable, Start, FixedUpdate, Update, coroutines, LateUpdate, OnDisable and
// OnDestroy to MonoBehaviours as Unity does; destruction happens at the frame's end.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        /// <summary>Requests in flight (WWW): a frame does not end before they are answered.</summary>
        internal static readonly List<Task> inFlight = new List<Task>();
        /// <summary>Called once each fixed step, after FixedUpdate (2D physics).</summary>
        public static event Action physicsStep;
        /// <summary>Exceptions thrown by the game's messages, logged and kept as Unity's console would.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static int targetFrameRate = 60;

        internal static MethodInfo FindMethod(Type type, string name, int parameters = 0)
        {
            if (methods.TryGetValue((type, name, parameters), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == parameters) { m = mi; break; }
            }
            methods[(type, name, parameters)] = m;
            return m;
        }

        /// <summary>Sends a message with no argument; an IEnumerator result starts as a coroutine.</summary>
        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, null);
                if (r is System.Collections.IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }
        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        /// <summary>Counts a clone's behaviour in the loop (its Awake came with its activation).</summary>
        internal static void Track(MonoBehaviour mb) { if (!behaviours.Contains(mb)) behaviours.Add(mb); }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.gameObject.asset) return;
            behaviours.Add(mb);
            if (!c.gameObject.activeInHierarchy) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.asset) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                if (active)
                {
                    if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                    if (mb.enabled) Call(mb, "OnEnable");
                }
                else
                {
                    if (mb.enabled && mb.awoken) Call(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (mb.gameObject == null || mb.gameObject.asset || !mb.gameObject.activeInHierarchy || !mb.awoken) return;
            Call(mb, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void Removed(Component c, bool wasActive)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Remove(mb);
            if (c.gameObject.asset) return;
            if (wasActive && mb.enabled && mb.awoken) Call(mb, "OnDisable");
            if (mb.awoken) Call(mb, "OnDestroy");
            mb.StopAllCoroutines();
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            DestroyDue();
            float dt = targetFrameRate > 0 ? 1f / targetFrameRate : 1f / 60f;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            var live = behaviours.ToArray();
            foreach (var mb in live)
            {
                if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                Call(mb, "Start");
            }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                foreach (var mb in live) if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, "FixedUpdate");
                physicsStep?.Invoke();
            }
            foreach (var mb in live) if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, "Update");
            foreach (var mb in live)
            {
                if (mb.destroyed) continue;
                foreach (var c in mb.coroutines.ToArray())
                {
                    try { c.Step(); }
                    catch (Exception e) { c.Stop(); Report(e); }
                }
            }
            foreach (var mb in live) if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");

            WaitInFlight();
            DestroyDue();
        }

        /// <summary>Destroys what is due; also before a frame, for a Destroy made between frames (a
        /// console tap stands for a touch in the frame before).</summary>
        static void DestroyDue()
        {
            foreach (var d in toDestroy.ToArray())
            {
                if (d.Value > Time.time) continue;
                toDestroy.Remove(d);
                if (d.Key) d.Key.DestroyNow();
            }
        }

        /// <summary>Waits until every request in flight is answered.</summary>
        public static void WaitInFlight()
        {
            Task[] tasks;
            lock (inFlight) { tasks = inFlight.ToArray(); inFlight.Clear(); }
            try { Task.WaitAll(tasks); } catch (AggregateException) { }
        }

        /// <summary>Ends the scene: every object is destroyed at once, as when a new scene loads.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.All()) if (go.transform.parent == null) Object.DestroyImmediate(go);
            behaviours.Clear();
            toDestroy.Clear();
            WaitInFlight();
            exceptions.Clear();
        }

        /// <summary>Runs frames until the given seconds of game time have passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-6f) Step();
        }
    }
}
