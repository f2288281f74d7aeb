// Not a Unity type: the part of the engine stand-in that the host program drives. It keeps the live
// objects, sends Unity's messages by name (Awake, OnEnable, Start, Update, OnDisable, OnDestroy,
// OnApplicationPause, OnApplicationQuit), runs coroutines and advances time frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>Seconds of one frame.</summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>Called once per frame after the scripts' Update: the tween engine's hook.</summary>
        public static event Action AfterUpdate;

        /// <summary>Raised by Reset, so the stand-ins that keep state of their own start afresh too.</summary>
        public static event Action Resetting;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Everything written through Debug, in order.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>A fresh engine: no objects, time zero, PlayerPrefs read again from their file.</summary>
        public static void Reset(int seed = 0)
        {
            foreach (var go in roots.ToArray()) go.DestroyNow();
            roots.Clear();
            coroutines.Clear();
            awoken.Clear();
            started.Clear();
            Log.Clear();
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            QuitRequested = false;
            Input.Reset();
            Random.InitState(seed);
            PlayerPrefs.Reload();
            if (Resetting != null) Resetting();
        }

        /// <summary>The live objects at the top of the hierarchy.</summary>
        public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }

        /// <summary>Every live component of type T, active or not.</summary>
        public static IEnumerable<T> FindAll<T>()
        {
            return roots.ToArray().SelectMany(r => r.GetComponentsInChildren<T>(true));
        }

        /// <summary>Runs frames until the scaled game time has moved on by the given seconds (at least one frame).</summary>
        public static void Advance(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < frames; ++i) Step();
        }

        /// <summary>One frame: Start for scripts not yet started, Update, coroutines, then the tweens.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameTime;

            var live = roots.ToArray().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).ToArray();
            foreach (var b in live)
            {
                if (b.enabled && b.gameObject.activeInHierarchy && started.Add(b)) Guard(() => Send(b, "Start"));
            }
            foreach (var b in live)
            {
                if (b.enabled && b.gameObject.activeInHierarchy) Guard(() => Send(b, "Update"));
            }
            foreach (var c in coroutines.ToArray())
            {
                if (!c.done) Guard(() => { try { c.Step(); } catch { c.Stop(); throw; } });
            }
            if (AfterUpdate != null) Guard(AfterUpdate);
            Input.EndFrame();
        }

        /// <summary>OnApplicationPause(paused) to every active script, as the device does when the app goes and comes back.</summary>
        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

        public static void Quit() { Broadcast("OnApplicationQuit", null); }

        static void Broadcast(string message, object value)
        {
            foreach (var b in roots.ToArray().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>())) Send(b, message, value);
        }

        /// <summary>As in Unity, an exception in a script's frame call is logged and the frame goes on.</summary>
        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError(e); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (var c in go.components.ToArray()) Activate(c);
            foreach (var child in go.transform.children.ToArray()) ActivateTree(child.gameObject);
        }

        internal static void DeactivateTree(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (var c in go.components.ToArray()) Deactivate(c);
            foreach (var child in go.transform.children.ToArray()) DeactivateTree(child.gameObject);
        }

        internal static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (awoken.Add(c)) Send(c, "Awake");
            if (!(c is Behaviour) || ((Behaviour)c).enabled) Send(c, "OnEnable");
        }

        internal static void Deactivate(Component c)
        {
            if (!(c is Behaviour) || ((Behaviour)c).enabled) Send(c, "OnDisable");
            foreach (var co in coroutines.Where(co => co.owner == c).ToArray()) co.Stop();
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            }
            methods[key] = m;
            return m;
        }

        /// <summary>Calls the named method of a component, with the value if it takes one; false when it has no such method.</summary>
        internal static bool Send(Component c, string name, object value = null)
        {
            var m = FindMethod(c.GetType(), name, 1) ?? FindMethod(c.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }
    }
}
