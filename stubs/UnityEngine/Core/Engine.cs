// Stand-in for Unity's UnityEngine (engine core): the player loop. EngineHost is the host's handle
// (start, one frame at a time); Engine keeps the live objects, sends messages by name, runs
// coroutines, the destroy queue, scene loads and the main-thread SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's control of the engine: start, frames, quit.</summary>
    public static class EngineHost
    {
        static bool initializersRun;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Destroys every object (DontDestroyOnLoad ones too) and clears time, input, PlayerPrefs,
        /// registered scenes, pending loads, coroutines and posted continuations.</summary>
        public static void Reset() => Engine.Reset();

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods (once per process), then loads the first scene.</summary>
        public static void Start(string firstScene)
        {
            Engine.InstallContext();
            if (!initializersRun)
            {
                initializersRun = true;
                Engine.RunInitializers();
            }
            SceneManager.LoadScene(firstScene);
        }

        /// <summary>One frame: Start, FixedUpdate + physics steps, Update, coroutines, async
        /// continuations, LateUpdate, destroy queue, pending scene load.</summary>
        public static void RunFrame(float deltaTime = 1f / 60f) => Engine.RunFrame(deltaTime);

        public static void RunFrames(int n, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < n; i++) Engine.RunFrame(deltaTime);
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool inFrame;
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly MainThreadContext context = new MainThreadContext();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string), MethodInfo[]> receivers = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void InstallContext() => SynchronizationContext.SetSynchronizationContext(context);

        internal static void Reset()
        {
            InstallContext();
            inFrame = false;
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            foreach (var go in objects) go.destroyed = true;
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            context.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            EngineHost.QuitRequested = false;
        }

        internal static void RunFrame(float dt)
        {
            InstallContext();
            inFrame = true;
            try
            {
                Time.BeginFrame(dt);
                Input.BeginFrame();
                RunStarts();
                if (Time.timeScale > 0f)
                {
                    Time.fixedAccumulator += Time.deltaTime;
                    while (Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
                    {
                        Time.fixedAccumulator -= Time.fixedDeltaTime;
                        Time.inFixedStep = true;
                        Pass("FixedUpdate");
                        try { Physics2D.Simulate(Time.fixedDeltaTime); }
                        catch (Exception e) { LogException(e, "Physics2D.Simulate"); }
                        Time.inFixedStep = false;
                        StepCoroutines(true);
                    }
                }
                RunStarts();
                Pass("Update");
                StepCoroutines(false);
                context.RunPosted();
                Pass("LateUpdate");
                EndOfFrame();
            }
            finally
            {
                Time.inFixedStep = false;
                inFrame = false;
            }
        }

        static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            SceneManager.RunPendingLoads();
        }

        // ---- messages ----

        internal static bool IsEnabled(Component c) => c is not Behaviour b || b.enabled;

        /// <summary>The parameterless method of that name, any access, most-derived class first.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(Declared).FirstOrDefault(m =>
                    m.Name == name && !m.IsAbstract && !m.IsGenericMethodDefinition && m.GetParameters().Length == 0);
            return messages[(type, name)] = found;
        }

        internal static void Send(Component c, string name)
        {
            var m = FindMessage(c.GetType(), name);
            if (m != null) Call(c, m, null);
        }

        /// <summary>Game exceptions are logged with the message name and do not stop the loop.</summary>
        static void Call(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { LogException(e, (target?.GetType() ?? m.DeclaringType)?.Name + "." + m.Name); }
        }

        internal static void LogException(Exception e, string where)
        {
            var at = $"{e.TargetSite?.DeclaringType?.Name}.{e.TargetSite?.Name}";
            var site = e.TargetSite == null || at == where ? "" : " at " + at;
            Debug.LogError($"{e.GetType().Name}: {e.Message} (in {where}{site})");
        }

        internal static void SendMessage(GameObject go, string name, object value, bool evenInactive = false)
        {
            if (go.destroyed || (!go.activeInHierarchy && !evenInactive)) return;
            // A message that no component on the object receives is dropped silently here, unlike
            // Unity, whose SendMessage defaults to SendMessageOptions.RequireReceiver and logs an
            // error when nothing receives it.
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                var type = c.GetType();
                if (!receivers.TryGetValue((type, name), out var candidates))
                {
                    var list = new List<MethodInfo>();
                    for (var t = type; t != null; t = t.BaseType)
                        list.AddRange(t.GetMethods(Declared).Where(m => m.Name == name && !m.IsAbstract
                            && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
                    receivers[(type, name)] = candidates = list.ToArray();
                }
                var chosen = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 &&
                        (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (chosen != null) Call(c, chosen, chosen.GetParameters().Length == 1 ? new[] { value } : null);
            }
        }

        // Calls a message on every eligible (awake, started, enabled, active) component.
        static void Pass(string name)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    var m = FindMessage(c.GetType(), name);
                    if (m != null && !c.destroyed && c.started && IsEnabled(c) && go.activeInHierarchy) Call(c, m, null);
                }
            }
        }

        // Start, once, before a component's first FixedUpdate/Update; again for what Start creates.
        static void RunStarts()
        {
            for (int round = 0; round < 10; round++)
            {
                bool any = false;
                foreach (var go in objects.ToArray())
                {
                    foreach (var c in go.components.ToArray())
                    {
                        if (c.started || !c.awoken || c.destroyed || !IsEnabled(c) || !go.activeInHierarchy) continue;
                        c.started = any = true;
                        // Start is invoked as a plain method and its return value is dropped, so a
                        // Start declared as IEnumerator never runs its body here, unlike Unity,
                        // which runs such a Start as a coroutine.
                        Send(c, "Start");
                    }
                }
                if (!any) return;
            }
        }

        // ---- activation ----

        /// <summary>Awake (first time) then OnEnable, for a component whose object is active.</summary>
        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c.destroyed || !c.owner.activeInHierarchy || c.enabledSent || !IsEnabled(c)) return;
            c.enabledSent = true;
            Send(c, "OnEnable");
        }

        internal static void Deactivate(Component c)
        {
            if (c is MonoBehaviour) StopCoroutines(co => co.owner == c);
            if (!c.enabledSent) return;
            c.enabledSent = false;
            Send(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.owner == null || !b.awoken || !b.owner.activeInHierarchy) return;
            if (b.enabled && !b.enabledSent)
            {
                b.enabledSent = true;
                Send(b, "OnEnable");
            }
            else if (!b.enabled && b.enabledSent)
            {
                b.enabledSent = false;
                Send(b, "OnDisable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now != wasActive) Propagate(go, now);
        }

        /// <summary>Sends activation (Awake/OnEnable) or deactivation (OnDisable) through the
        /// object and its children that are themselves active.</summary>
        internal static void Propagate(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
            {
                if (go.activeInHierarchy != active) return;
                if (active) Activate(c);
                else Deactivate(c);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.owner.activeSelfFlag) Propagate(child.owner, active);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object o)
        {
            if (o == null || destroyQueue.Contains(o)) return;
            destroyQueue.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                void Gather(GameObject g)
                {
                    all.Add(g);
                    foreach (var child in g.transform.children) Gather(child.owner);
                }
                Gather(go);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray()) Deactivate(c);
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToArray())
                    {
                        if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (o is Component c)
            {
                // Destroying a Transform is ignored without a message here, unlike Unity, which
                // logs an error telling the caller to destroy the GameObject instead.
                if (c is Transform) return;
                Deactivate(c);
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.owner.components.Remove(c);
            }
            else o.destroyed = true;
        }

        internal static List<T> FindAll<T>(bool includeInactive, bool firstOnly) where T : Object
        {
            var found = new List<T>();
            foreach (var go in objects)
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T g) found.Add(g);
                foreach (var c in go.components)
                    if (c is T t && !c.destroyed) found.Add(t);
                if (firstOnly && found.Count > 0) break;
            }
            return found;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine routine is null");
                return null;
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (var co in coroutines.ToArray())
                if (which(co)) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested, to its end first.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    LogException(e, co.owner.GetType().Name + " coroutine");
                    Finish(co);
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) Finish(co);
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = top.Current;
                co.waitFrame = Time.frameCount;
                if (co.wait is WaitForSeconds w) co.resumeTime = Time.timeExact + w.seconds;
                return;
            }
        }

        static void StepCoroutines(bool fixedStep)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                bool ready = co.wait is WaitForFixedUpdate ? fixedStep
                    : !fixedStep && Time.frameCount > co.waitFrame && co.wait switch
                    {
                        WaitForSeconds => Time.timeExact >= co.resumeTime - 1e-6,
                        Coroutine other => other.done,
                        AsyncOperation op => op.isDone,
                        _ => true,
                    };
                if (ready) Advance(co);
            }
        }

        // ---- start-up ----

        static bool IsSystemAssembly(string name) =>
            name == null || name.StartsWith("System") || name.StartsWith("Microsoft") || name.StartsWith("xunit")
            || name.StartsWith("testhost") || name == "mscorlib" || name == "netstandard";

        internal static void RunInitializers()
        {
            var seen = new HashSet<string>();
            var assemblies = new List<Assembly>();
            void Add(Assembly a)
            {
                if (IsSystemAssembly(a.GetName().Name) || !seen.Add(a.FullName)) return;
                assemblies.Add(a);
                foreach (var r in a.GetReferencedAssemblies())
                {
                    if (IsSystemAssembly(r.Name)) continue;
                    try { Add(Assembly.Load(r)); } catch (Exception) { }
                }
            }
            if (Assembly.GetEntryAssembly() is Assembly entry) Add(entry);
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) Add(a);
            foreach (var a in assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    if (t.ContainsGenericParameters) continue;
                    foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0)
                            Call(null, m, null);
                }
            }
        }

        // ---- async continuations ----

        /// <summary>Queues what `await` posts (from any thread); the frame loop runs it on the main thread.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> posted = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (posted) posted.Enqueue((d, state));
            }

            public override SynchronizationContext CreateCopy() => this;

            internal void Clear()
            {
                lock (posted) posted.Clear();
            }

            // Runs what was posted before this call; what these post in turn waits for the next frame.
            internal void RunPosted()
            {
                int n;
                lock (posted) n = posted.Count;
                for (int i = 0; i < n; i++)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (posted)
                    {
                        if (posted.Count == 0) return;
                        item = posted.Dequeue();
                    }
                    try { item.d(item.state); }
                    catch (Exception e) { LogException(e, "async continuation"); }
                }
            }
        }
    }
}
