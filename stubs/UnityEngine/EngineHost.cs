// Stand-in for the Unity engine (UnityEngine): EngineHost, the parts of the engine the example and the tests drive (frames, life cycle, scenes, resources, input). Not the engine: no rendering, audio or physics simulation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Stand-in only: the parts of the engine that the example (host) and tests drive.</summary>
    public static class EngineHost
    {
        public static TextWriter Output { get; set; } = Console.Out;
        public static int ExceptionCount { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static bool IsDebugBuild { get; set; }
        public static string PersistentDataPath { get; set; } = "";

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string pendingScene;
        internal static Vector3 mouse;
        internal static bool mouseHeld, mouseWasHeld;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;

        /// <summary>Every stand-in line goes out through here.</summary>
        public static void Print(string line) => Output.WriteLine(line);

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void RegisterResource(string path, Object asset) => resources[path] = asset;

        /// <summary>A prefab asset: never runs, Find/FindWithTag never see it; children parented under it are assets too.</summary>
        public static GameObject NewAsset(string name) => new GameObject(name) { assetRoot = true };

        /// <summary>Every live non-asset object, active or not, in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects => objects.FindAll(go => !go.destroyed && !go.IsAsset);

        /// <summary>Runs game code guarded: an exception is printed and counted.</summary>
        public static void Call(Action action)
        {
            try { action(); }
            catch (Exception e) { Report(e); }
        }

        public static void SetMouse(Vector3 screenPosition, bool buttonHeld)
        {
            mouse = screenPosition;
            mouseHeld = buttonHeld;
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held) keys.Add(key);
            else keys.Remove(key);
        }

        /// <summary>
        /// Each frame here sends only Start, Update and OnGUI, with coroutines stepped after
        /// Update. Unity also calls FixedUpdate and LateUpdate, which this stub never calls. It
        /// also calls OnGUI once per GUI event, often several times a frame, while this stub calls
        /// it once.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.now += Time.deltaTime;
            Physics2D.Step();
            foreach (Behaviour b in Behaviours())
            {
                if (b.onEnabled && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start", null);
                }
            }
            foreach (Behaviour b in Behaviours())
            {
                if (b.onEnabled && b.started && !b.destroyed) Send(b, "Update", null);
            }
            RunCoroutines();
            foreach (Behaviour b in Behaviours())
            {
                if (b.onEnabled && !b.destroyed) Send(b, "OnGUI", null);
            }
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o, true);
            }
            objects.RemoveAll(go => go.destroyed);
            if (pendingScene != null) LoadScene();
            mouseWasHeld = mouseHeld;
            keysBefore.Clear();
            keysBefore.UnionWith(keys);
        }

        /// <summary>Destroys everything without callbacks and clears scenes, resources, time, input, counters and flags.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            pendingDestroy.Clear();
            resources.Clear();
            scenes.Clear();
            coroutines.Clear();
            pendingScene = null;
            building = false;
            Physics2D.touching.Clear();
            Physics2D.dropped.Clear();
            Time.now = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            mouse = Vector3.zero;
            mouseHeld = mouseWasHeld = false;
            keys.Clear();
            keysBefore.Clear();
            GUILayout.LastLabel = null;
            ExceptionCount = 0;
            QuitRequested = false;
            IsDebugBuild = false;
            PersistentDataPath = "";
        }

        #region Life cycle
        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            ExceptionCount++;
            Print("exception " + e.GetType().Name + ": " + e.Message);
        }

        /// <summary>Calls the behaviour's life-cycle or message method of that name, if it has one, guarded.</summary>
        internal static void Send(Behaviour b, string method, object argument)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(Behaviour); t = t.BaseType)
                {
                    foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == method && candidate.GetParameters().Length == (argument == null ? 0 : 1)) { m = candidate; break; }
                    }
                }
                methods[(type, method)] = m;
            }
            if (m == null) return;
            try
            {
                object result = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, argument == null ? null : new[] { argument }, null);
                if (result is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (Exception e) { Report(e); }
        }

        static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is Behaviour b) list.Add(b);
                }
            }
            return list;
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children.ToArray()) Subtree(child.gameObject, into);
        }

        /// <summary>Awake (once) and OnEnable (if enabled) for a component of an active object; held back during a scene build.</summary>
        internal static void ActivateComponent(Component c)
        {
            if (building || c.destroyed || !c.gameObject.activeInHierarchy) return;
            c.OnActivated();
            if (!(c is Behaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake", null);
            }
            if (b.enabled && !b.onEnabled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.onEnabled = true;
                Send(b, "OnEnable", null);
            }
        }

        internal static void ActivateTree(GameObject root)
        {
            var all = new List<GameObject>();
            Subtree(root, all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray()) ActivateComponent(c);
            }
        }

        static void Disable(Behaviour b)
        {
            if (b is MonoBehaviour mb) StopCoroutines(mb);
            if (b is Collider2D col) Physics2D.Drop(col);
            if (!b.onEnabled) return;
            b.onEnabled = false;
            Send(b, "OnDisable", null);
        }

        static void DeactivateTree(GameObject root)
        {
            var all = new List<GameObject>();
            Subtree(root, all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b) Disable(b);
                }
            }
        }

        /// <summary>After SetActive or SetParent: runs the callbacks if activeInHierarchy changed.</summary>
        internal static void LiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now == was) return;
            if (now) ActivateTree(go);
            else DeactivateTree(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled) ActivateComponent(b);
            else
            {
                if (b is Collider2D col) Physics2D.Drop(col);
                if (!b.onEnabled) return;
                b.onEnabled = false;
                Send(b, "OnDisable", null);
            }
        }

        static void DestroyNow(Object o, bool callbacks)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                Subtree(go, all);
                if (callbacks)
                {
                    DeactivateTree(go);
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.components.ToArray())
                        {
                            if (c is Behaviour b && b.awoken) Send(b, "OnDestroy", null);
                        }
                    }
                }
                go.transform.Attach(null);
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (o is Component c)
            {
                // A Transform is quietly left in place here. Unity also refuses to destroy a
                // Transform, but it logs an error when asked to.
                if (c is Transform) return;
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b.awoken) Send(b, "OnDestroy", null);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(name, out Action build))
            {
                Print("error Scene '" + name + "' couldn't be loaded");
                return;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keep && !go.assetRoot) DestroyNow(go, true);
            }
            objects.RemoveAll(go => go.destroyed);
            int first = Object.lastId;
            building = true;
            try { build(); }
            catch (Exception e) { Report(e); }
            finally { building = false; }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.instanceId <= first) continue;
                foreach (Component c in go.components.ToArray()) ActivateComponent(c);
            }
            Print("scene " + name);
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Print("error Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner) c.done = true;
            }
        }

        /// <summary>Runs the coroutine until its next wait.</summary>
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Report(e);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                c.resumeFrame = Time.frameCount + 1;
                c.resumeTime = 0;
                c.waitFor = null;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        c.resumeTime = Time.now + w.seconds;
                        return;
                    case Coroutine other:
                        if (other.done) continue;
                        c.waitFor = other;
                        return;
                    default:
                        return;
                }
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || Time.frameCount < c.resumeFrame || Time.now < c.resumeTime || (c.waitFor != null && !c.waitFor.done)) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
        #endregion
    }
}
