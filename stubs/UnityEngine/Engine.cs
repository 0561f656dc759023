// Stand-in for the Unity engine: the host API (Load, Frame, Pause, Unload, GameObjects) and the
// player loop behind it: lifecycle calls, coroutines, Invoke and deferred Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const double FrameTime = 1.0 / 60.0;
        private const double Tolerance = 1e-6;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static long frame;
        internal static double now;
        private static bool loading;
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Every live scene object in creation order, active or not.
        /// </summary>
        public static IReadOnlyList<GameObject> GameObjects => objects.ToArray();

        /// <summary>
        /// Runs buildScene with nothing woken, then gives every component of every object active in
        /// the hierarchy Awake and OnEnable, object by object in creation order.
        /// </summary>
        public static void Load(Action buildScene)
        {
            frame = 0;
            now = 0;
            loading = true;
            try
            {
                buildScene();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                Refresh(go, false);
            }
        }

        /// <summary>
        /// Plays one frame of 1/60 s: pending Starts, Updates, coroutines due, Invokes due, the
        /// deferred Destroys, and then the one-frame input is cleared.
        /// </summary>
        public static void Frame()
        {
            frame++;
            now = frame * FrameTime;
            GameObject[] scene = objects.ToArray();
            foreach (MonoBehaviour mb in Behaviours(scene))
            {
                if (mb.enabledNow && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in Behaviours(scene))
            {
                if (mb.enabledNow && mb.started && !mb.destroyed)
                {
                    Call(mb, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.stopped && frame > coroutine.frame && now >= coroutine.resumeAt - Tolerance)
                {
                    Step(coroutine);
                }
            }
            foreach (PendingInvoke invoke in invokes.ToArray())
            {
                if (now >= invoke.dueAt - Tolerance && invokes.Remove(invoke) && !Call(invoke.target, invoke.method))
                {
                    Debug.LogError("Trying to Invoke method: " + invoke.target.GetType().Name + "." + invoke.method + " couldn't be called.");
                }
            }
            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                DestroyNow(pendingDestroy[i]);
            }
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>
        /// Calls OnApplicationPause(paused) on every active component.
        /// </summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Behaviours(objects.ToArray()))
            {
                if (mb.enabledNow && !mb.destroyed)
                {
                    Call(mb, "OnApplicationPause", paused);
                }
            }
        }

        /// <summary>
        /// Ends the run as quitting the app does: every object is destroyed at once (OnDisable,
        /// OnDestroy); coroutines, invokes, time and input are cleared; PlayerPrefs are saved and
        /// dropped from memory. The next Load is a fresh start.
        /// </summary>
        public static void Unload()
        {
            foreach (GameObject go in objects.ToArray())
            {
                DestroyNow(go);
            }
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.ForEach(coroutine => coroutine.stopped = true);
            coroutines.Clear();
            invokes.Clear();
            frame = 0;
            now = 0;
            Input.Reset();
            PlayerPrefs.Unload();
            Debug.unityLogger.logEnabled = true;
            RenderTexture.active = null;
        }

        internal sealed record PendingInvoke(MonoBehaviour target, string method, double dueAt);

        // Brings the components of go (and of its descendants) in line with activeInHierarchy.
        internal static void Refresh(GameObject go, bool descendants = true)
        {
            if (loading || go is null || go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    UpdateState(mb);
                }
            }
            foreach (Transform child in descendants ? go.transform.children.ToArray() : Array.Empty<Transform>())
            {
                Refresh(child.gameObject);
            }
        }

        // Awake (once ever) and OnEnable when active in the hierarchy; OnDisable, which stops the
        // coroutines, when no longer.
        internal static void UpdateState(MonoBehaviour mb)
        {
            if (loading || mb.destroyed)
            {
                return;
            }
            if (mb.gameObject.activeInHierarchy)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
                if (!mb.enabledNow && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.enabledNow = true;
                    Call(mb, "OnEnable");
                }
            }
            else if (mb.enabledNow)
            {
                mb.enabledNow = false;
                StopCoroutines(mb);
                Call(mb, "OnDisable");
            }
        }

        // Runs a coroutine to its next yield; it resumes in a later frame, after WaitForSeconds
        // once that much time has passed.
        internal static void Step(Coroutine coroutine)
        {
            bool more = false;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
            if (!more || coroutine.stopped)
            {
                coroutine.stopped = true;
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.frame = frame;
            coroutine.resumeAt = coroutine.routine.Current is WaitForSeconds wait ? now + wait.seconds : 0;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    coroutine.stopped = true;
                    coroutines.Remove(coroutine);
                }
            }
        }

        // An uncaught exception goes to standard error and Application.logMessageReceived, even
        // while the log is off.
        internal static void ReportException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            // The frames of the reflection call into the game are left out.
            string[] lines = (e.StackTrace ?? "").Split(Environment.NewLine);
            int engine = Array.FindIndex(lines, line => line.Contains("System.Reflection.") || line.Contains("InvokeStub_"));
            string stackTrace = string.Join(Environment.NewLine, engine < 0 ? lines : lines[..engine]);
            string condition = e.GetType().Name + ": " + e.Message;
            Console.Error.WriteLine(condition + Environment.NewLine + stackTrace);
            Application.RaiseLog(condition, stackTrace, LogType.Exception);
        }

        private static IEnumerable<MonoBehaviour> Behaviours(GameObject[] scene)
        {
            return scene.SelectMany(go => go.components.ToArray()).OfType<MonoBehaviour>();
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                TearDown(go);
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying a Transform is not allowed; destroy its GameObject.");
            }
            else if (obj is Component c)
            {
                TearDown(c);
                c.owner?.components.Remove(c);
            }
        }

        private static void TearDown(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                TearDown(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                TearDown(child.gameObject);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // OnDisable if active, OnDestroy if it ever woke; then its coroutines and invokes end.
        private static void TearDown(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledNow)
                {
                    mb.enabledNow = false;
                    Call(mb, "OnDisable");
                }
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
                StopCoroutines(mb);
                invokes.RemoveAll(invoke => ReferenceEquals(invoke.target, mb));
            }
            c.destroyed = true;
        }

        // Calls the method found by name (any visibility, the most derived class first), reporting
        // what it throws. False if there is no such method.
        private static bool Call(MonoBehaviour target, string name, params object[] args)
        {
            if (!methods.TryGetValue((target.GetType(), name), out MethodInfo method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = target.GetType(); method is null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = Array.Find(t.GetMethods(flags), m => m.Name == name && m.GetParameters().Length == args.Length);
                }
                methods[(target.GetType(), name)] = method;
            }
            if (method is null)
            {
                return false;
            }
            try
            {
                method.Invoke(target, args);
            }
            catch (Exception e)
            {
                ReportException(e);
            }
            return true;
        }
    }
}
