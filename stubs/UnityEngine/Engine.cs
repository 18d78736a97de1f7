// Stand-in for the Unity engine's player loop. Unity itself cannot be had here; this is the stand-in's own
// loop API that a host (or a test) calls to build a scene and run frames, in Unity's order:
// physics, Start, Update, coroutines, LateUpdate, then the destroys of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object target, double time)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<Behaviour> toStart = new List<Behaviour>();

        /// <summary>Per-frame hooks of the other stand-ins (UniRx's frame clock, DOTween's tweens).</summary>
        internal static event Action update;
        internal static event Action lateUpdate;

        /// <summary>True while the host builds the scene: components added meanwhile wake in <see cref="EndLoad"/>.</summary>
        public static bool loading { get; private set; }

        /// <summary>Exceptions thrown by game code in messages and coroutines; Unity logs them and goes on.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        public static int frameCount { get; private set; }

        /// <summary>Starts a new, empty scene: destroys what is there and resets clock, input, the social sign-in and hooks.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList())
                if (go.transform.parent == null)
                    go.DestroyNow();
            objects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            toStart.Clear();
            update = null;
            lateUpdate = null;
            exceptions.Clear();
            Time.Reset();
            Input.Reset();
            Social.Reset();
            AdToApp.AdToAppBinding.Reset();
            frameCount = 0;
            loading = false;
        }

        public static void BeginLoad() => loading = true;

        /// <summary>Ends the scene load: every active object wakes (Awake and OnEnable), in hierarchy order.</summary>
        public static void EndLoad()
        {
            loading = false;
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList())
                if (go.activeSelf)
                    go.Activate();
        }

        /// <summary>A prefab-like object: no life cycle, not found by FindObjectOfType; Instantiate clones it into the scene.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name, true, components.Contains(typeof(RectTransform)));
            foreach (var type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    go.AddComponent(type);
            return go;
        }

        /// <summary>Runs frames of <paramref name="dt"/> seconds until <paramref name="seconds"/> of game time have passed.</summary>
        public static void Run(double seconds, double dt = 1.0 / 60)
        {
            var end = Time.exactTime + seconds - dt / 2;
            while (Time.exactTime < end)
                Step(dt);
        }

        /// <summary>One frame.</summary>
        public static void Step(double dt = 1.0 / 60)
        {
            frameCount++;
            Time.Advance(dt);
            Input.BeginFrame();
            Physics.Simulate(dt);

            foreach (var b in toStart.ToList())
            {
                if (!b || !b.isActiveAndEnabled) continue;
                toStart.Remove(b);
                b.started = true;
                Message.Send(b, "Start");
            }

            foreach (var b in Behaviours())
                if (b.isActiveAndEnabled && b.started)
                    Message.Send(b, "Update");
            Safe(update);

            ResumeCoroutines();

            foreach (var b in Behaviours())
                if (b.isActiveAndEnabled && b.started)
                    Message.Send(b, "LateUpdate");
            Safe(lateUpdate);

            foreach (var p in pendingDestroys.ToList())
            {
                if (p.time > Time.exactTime + 1e-6) continue;
                pendingDestroys.Remove(p);
                p.target.DestroyNow();
            }
            Input.EndFrame();
        }

        /// <summary>Sends OnApplicationPause(bool) to every component that declares it.</summary>
        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static void Quit() => Broadcast("OnApplicationQuit");

        /// <summary>
        /// What a native plugin's UnitySendMessage does: calls the method, with the text, on the components of the
        /// active object of that name. False when there is no such object.
        /// </summary>
        public static bool UnitySendMessage(string objectName, string methodName, string message)
        {
            var go = GameObject.Find(objectName);
            if (go == null) return false;
            foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
                Message.Send(c, methodName, message);
            return true;
        }

        static void Broadcast(string method, params object[] args)
        {
            foreach (var b in objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
                if (b)
                    Message.Send(b, method, args);
        }

        static List<Behaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>()).ToList();

        static void Safe(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList())
            {
                try { h(); }
                catch (Exception e) { Report(e); }
            }
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null)
                e = t.InnerException;
            exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void Unregister(GameObject go) => objects.Remove(go);

        static void ResumeCoroutines()
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.owner == null || c.resumedFrame == frameCount) continue;
                if (c.Ready())
                    c.Resume();
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    /// <summary>Calls Unity message methods by name, whatever their access, the most derived declaration first.</summary>
    internal static class Message
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int args)
        {
            if (cache.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethod);
                if (m != null) break;
            }
            cache[(type, name, args)] = m;
            return m;
        }

        internal static void Send(Component c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                var r = m.Invoke(c, args);
                if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb)
                    mb.StartCoroutine(e);
            }
            catch (Exception e) { Engine.Report(e); }
        }
    }
}
