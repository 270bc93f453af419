// Stand-in for Unity's player loop and clock: the scene's root objects, Awake on activation, Start before
// a behaviour's first frame, Update each frame, Invoke/InvokeRepeating and delayed Destroy by the clock.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Engine
    {
        /// <summary>The longest frame that Step runs; longer steps are cut into frames of this length.</summary>
        public const float FrameSeconds = 0.5f;

        internal static int holdAwake;
        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        private static readonly List<Timed> invokes = new List<Timed>();
        private static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();

        private sealed class Timed
        {
            public MonoBehaviour target;
            public string method;
            public float time, rate;
        }

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static GameObject[] Roots() { return roots.ToArray(); }

        /// <summary>Forgets every object and resets the clock, for a fresh start of the host.</summary>
        public static void Reset()
        {
            roots.Clear();
            live.Clear();
            invokes.Clear();
            doomed.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
        }

        internal static void Awake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            live.Add(mb);
            Call(mb, "Awake");
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float rate)
        {
            invokes.Add(new Timed { target = target, method = method, time = Time.time + delay, rate = rate });
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        /// <summary>Advances the clock by the given seconds, running every frame and invoke that falls due.</summary>
        public static void Step(float seconds)
        {
            while (seconds > 1e-4f)
            {
                float dt = Math.Min(seconds, FrameSeconds);
                seconds -= dt;
                Frame(dt);
            }
        }

        /// <summary>
        /// Each frame runs only Start, Update, due invokes and due destroys; LateUpdate,
        /// FixedUpdate, OnEnable, OnDisable and OnDestroy are never called here, unlike Unity.
        /// </summary>
        private static void Frame(float dt)
        {
            Time.time += dt;
            Time.deltaTime = dt;
            live.RemoveAll(b => b.destroyed);
            foreach (MonoBehaviour b in live.ToArray())
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in live.ToArray())
                if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            while (true)
            {
                Timed due = null;
                foreach (Timed i in invokes)
                    if (i.time <= Time.time + 1e-4f && (due == null || i.time < due.time)) due = i;
                if (due == null) break;
                if (due.rate > 0f) due.time += due.rate;
                else invokes.Remove(due);
                if (due.target.destroyed) { invokes.Remove(due); continue; }
                if (due.target.gameObject.activeInHierarchy) Call(due.target, due.method);
            }
            foreach (KeyValuePair<Object, float> d in doomed.ToArray())
                if (d.Value <= Time.time + 1e-4f)
                {
                    doomed.Remove(d);
                    Object.DestroyImmediate(d.Key);
                }
        }

        private static void Call(object target, string method)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try { m.Invoke(target, null); }
                    catch (TargetInvocationException e) { Debug.LogError(target.GetType().Name + "." + method + ": " + e.InnerException); }
                    return;
                }
            }
        }
    }
}
