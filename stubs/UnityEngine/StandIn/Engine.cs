// Part of the stand-in for the Unity engine: the host's side (scenes, frames, life cycle, coroutines, input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Advances a fixed-step copy of Unity's player loop. Each Frame adds DeltaTime to the clock,
    /// moves queued touches and mouse state into Input, and loads any pending scene. It then runs
    /// Start, Update, coroutines, due Invoke calls, LateUpdate and due destroys, in that order.
    /// Message methods are found by reflection and cached per type, name and argument count, and
    /// exceptions they throw are logged, not rethrown. Reset clears every list and the static state
    /// of Random, PlayerPrefs, Resources and several plugin classes.
    /// </summary>
    public static class Engine
    {
        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "SheepShop");
        /// <summary>
        /// Every frame lasts exactly this long, unlike Unity's measured frame time.
        /// </summary>
        public static float DeltaTime = 0.05f;
        public static int ScreenWidth = 1080, ScreenHeight = 1920;
        public static bool QuitRequested;
        public static List<string> OpenedUrls = new List<string>();
        public static Action<string> Log = Console.WriteLine;

        const double Epsilon = 1e-4;
        internal static int FrameCount, Suspended;
        internal static double Now;
        internal static Scene ActiveScene = new Scene { buildIndex = -1 };
        internal static AsyncOperation PendingOperation;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, double due, int frame)> invokes = new List<(MonoBehaviour, string, double, int)>();
        static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int pendingScene = -1;
        static Touch[] nextTouches;
        static bool mouseHeld, mouseWasHeld;

        public static void Reset()
        {
            foreach (GameObject g in Objects)
            {
                g.dead = true;
                foreach (Component c in g.components)
                    c.dead = true;
            }
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            scenes.Clear();
            ActiveScene = new Scene { buildIndex = -1 };
            PendingOperation = null;
            pendingScene = -1;
            FrameCount = Suspended = 0;
            Now = 0;
            nextTouches = null;
            Input.touches = new Touch[0];
            Input.mousePosition = Vector3.zero;
            Input.held = Input.down = Input.up = mouseHeld = mouseWasHeld = false;
            QuitRequested = false;
            OpenedUrls.Clear();
            Random.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            AppStore.Store.Sells = false;
            UTNotifications.Manager.ResetState();
            GoogleMobileAds.Api.RewardBasedVideoAd.ResetState();
            UnityMainThreadDispatcher.ResetState();
        }

        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        public static void LoadScene(int buildIndex) => pendingScene = buildIndex;

        public static void Frame()
        {
            FrameCount++;
            Now += DeltaTime;
            Input.touches = nextTouches ?? new Touch[0];
            nextTouches = null;
            Input.held = mouseHeld;
            Input.down = mouseHeld && !mouseWasHeld;
            Input.up = !mouseHeld && mouseWasHeld;
            mouseWasHeld = mouseHeld;

            if (PendingOperation != null)
            {
                // Unity also holds progress at 0.9 while activation is off, but here an allowed
                // operation completes within this same Frame, with no gradual loading.
                if (PendingOperation.allowSceneActivation)
                    pendingScene = PendingOperation.buildIndex;
                else
                    PendingOperation.progress = 0.9f;
            }
            if (pendingScene >= 0)
                LoadPendingScene();

            foreach (MonoBehaviour b in Behaviours.ToArray())
                if (b.isOn && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in Behaviours.ToArray())
                if (b.isOn && b.started)
                    Call(b, "Update");
            RunCoroutines();
            RunInvokes();
            foreach (MonoBehaviour b in Behaviours.ToArray())
                if (b.isOn && b.started)
                    Call(b, "LateUpdate");
            RunDestroys();

            Input.touches = new Touch[0];
            Input.down = Input.up = false;
        }

        public static void Run(float seconds)
        {
            double end = Now + seconds;
            while (Now + Epsilon < end)
                Frame();
        }

        public static void SetTouches(params Touch[] touches) => nextTouches = touches;

        public static void SetMouse(Vector3 position, bool held)
        {
            Input.mousePosition = position;
            mouseHeld = held;
        }

        public static void SendApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);

        static void Broadcast(string message, bool value)
        {
            foreach (MonoBehaviour b in Behaviours.ToArray())
                if (b.isOn)
                    Call(b, message, value);
        }

        static void LoadPendingScene()
        {
            int index = pendingScene;
            AsyncOperation op = PendingOperation;
            pendingScene = -1;
            PendingOperation = null;
            if (!scenes.TryGetValue(index, out var scene))
            {
                Log("Error: scene " + index + " is not registered");
                return;
            }
            foreach (GameObject root in ActiveScene.GetRootGameObjects())
                DestroyNow(root);
            ActiveScene = new Scene { buildIndex = index, name = scene.name };
            Suspended++;
            try
            {
                scene.build();
            }
            finally
            {
                Suspended--;
            }
            foreach (MonoBehaviour b in Behaviours.ToArray())
                b.Refresh();
            if (op != null)
            {
                op.progress = 1f;
                op.isDone = true;
            }
        }

        // Calls a message method (any visibility, base types included) if the object has one; exceptions are logged.
        internal static bool Call(object target, string name, params object[] args)
        {
            var key = (target.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = key.Item1; t != null && method == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == args.Length)
                            method = m;
                methods[key] = method;
            }
            if (method == null)
                return false;
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
            return true;
        }

        internal static void LogException(Exception e)
        {
            // Only the exception type, the message and the first stack line are logged, not
            // Unity's full trace.
            string[] trace = (e.StackTrace ?? "").Split('\n');
            Log("Exception: " + e.GetType().Name + ": " + e.Message + " " + trace[0].Trim());
        }

        // Runs a coroutine up to its next yield; a yielded IEnumerator runs nested at once.
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    c.done = true;
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator inner)
                {
                    c.stack.Push(inner);
                    continue;
                }
                c.yieldFrame = FrameCount;
                c.wake = y is WaitForSeconds w ? Now + w.seconds : 0;
                c.until = y is WaitUntil u ? u.predicate
                    : y is Coroutine other ? () => other.done
                    : y is AsyncOperation op ? () => op.isDone
                    : (Func<bool>)null;
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c.done || FrameCount <= c.yieldFrame || Now + Epsilon < c.wake)
                    continue;
                if (c.until != null)
                {
                    bool ready;
                    try
                    {
                        ready = c.until();
                    }
                    catch (Exception ex)
                    {
                        LogException(ex);
                        c.done = true;
                        continue;
                    }
                    if (!ready)
                        continue;
                }
                Step(c);
            }
            Coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, Now + delay, FrameCount));

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (FrameCount <= i.frame || Now + Epsilon < i.due)
                    continue;
                invokes.Remove(i);
                if (i.target && !Call(i.target, i.method))
                    Log("Error: Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        internal static void DestroyLater(Object obj, float delay) => destroys.Add((obj, Now + delay));

        static void RunDestroys()
        {
            while (true)
            {
                var due = destroys.FindAll(d => d.due <= Now + Epsilon);
                if (due.Count == 0)
                    return;
                destroys.RemoveAll(d => d.due <= Now + Epsilon);
                foreach (var d in due)
                    DestroyNow(d.obj);
            }
        }

        // OnDisable then OnDestroy (if awoken) for the object's behaviours, then the object is gone (fake null).
        static void DestroyNow(Object obj)
        {
            if (obj.dead)
                return;
            var behaviours = new List<MonoBehaviour>();
            // A Transform passed here matches no branch and is left alone without a message,
            // whereas Unity refuses to destroy a Transform and logs an error.
            if (obj is GameObject go)
            {
                List<GameObject> all = go.Subtree();
                foreach (GameObject g in all)
                {
                    g.dying = true;
                    foreach (Component c in g.components)
                        if (c is MonoBehaviour b)
                            behaviours.Add(b);
                }
                foreach (MonoBehaviour b in behaviours)
                    b.Refresh();
                foreach (MonoBehaviour b in behaviours)
                    if (b.awoken)
                        Call(b, "OnDestroy");
                go.transform.Attach(null);
                foreach (GameObject g in all)
                {
                    g.dead = true;
                    foreach (Component c in g.components)
                        c.dead = true;
                }
                Objects.RemoveAll(g => g.dead);
            }
            else if (obj is Component component && !(component is Transform))
            {
                if (component is MonoBehaviour b)
                {
                    behaviours.Add(b);
                    b.dying = true;
                    b.Refresh();
                    if (b.awoken)
                        Call(b, "OnDestroy");
                }
                component.go.components.Remove(component);
                component.dead = true;
            }
            else if (!(obj is Component))
                obj.dead = true;
            if (behaviours.Count > 0)
                Behaviours.RemoveAll(b => b.dead);
        }
    }
}
