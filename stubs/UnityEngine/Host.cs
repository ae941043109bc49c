// Stand-in for the Unity 4 player loop: Host is how the start (example/) and the tests drive the engine
// (build scenes, step frames, click, move the mouse); Engine holds the scene and sends the messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static event Action<string> Logged;
        public static bool Quiet;
        public static event Action<string> SceneLoaded;

        public static IEnumerable<GameObject> SceneObjects { get { return Engine.objects.Where(g => !g.prefab && !g.destroyed).ToList(); } }

        // Destroys every object (scene, kept and prefabs); Scenes and PlayerPrefs stay.
        public static void Reset()
        {
            Engine.pendingLoad = null;
            Engine.pendingOps.Clear();
            foreach (GameObject g in Engine.objects.ToArray()) if (g.transform.par is null) Engine.DestroyNow(g);
            Engine.destroyQueue.Clear();
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Engine.coroutines.Clear();
            Engine.pendingAwake.Clear();
            Engine.deferDepth = 0;
            Engine.frame = 0;
            Engine.time = 0;
            Engine.deltaTime = 0f;
            Time.timeScale = 1f;
            Input.Clear();
            Application.loadedLevelName = "";
        }

        // Runs code that creates objects as a scene would: Awake/OnEnable of what it adds wait until it returns.
        public static void Build(Action build)
        {
            Engine.deferDepth++;
            try { build?.Invoke(); }
            finally { Engine.deferDepth--; }
            while (Engine.deferDepth == 0 && Engine.pendingAwake.Count > 0)
            {
                Component[] pending = Engine.pendingAwake.ToArray();
                Engine.pendingAwake.Clear();
                foreach (Component c in pending) Engine.Refresh(c);
            }
        }

        public static void LoadScene(string name)
        {
            if (!Scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject g in Engine.objects.ToArray())
                if (!g.prefab && !g.keep && g.transform.par is null) Engine.DestroyNow(g);
            Application.loadedLevelName = name;
            Build(build);
            SceneLoaded?.Invoke(name);
        }

        // One frame: Start, Update, coroutines, trigger contacts, OnGUI, then Destroy and a pending level load.
        public static void Step(float dt = 0.02f)
        {
            Engine.frame++;
            Engine.deltaTime = dt * Time.timeScale;
            Engine.time += Engine.deltaTime;
            Input.NextFrame();
            MonoBehaviour[] all = Engine.behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
                if (mb.isOn && !mb.started) { mb.started = true; Engine.Call(mb, "Start"); }
            // Only Start, Update and OnGUI are sent each frame: unlike Unity, there is no
            // FixedUpdate or LateUpdate call, so those methods never run here.
            foreach (MonoBehaviour mb in all)
                if (mb.isOn && mb.started) Engine.Call(mb, "Update");
            foreach (Coroutine co in Engine.coroutines.ToArray())
                if (!co.done && co.Ready) co.Advance();
            Engine.coroutines.RemoveAll(c => c.done);
            // Trigger contacts are handled once per frame after Update and coroutines, whereas
            // Unity processes them in its fixed physics step, before Update.
            Physics.UpdateTriggers();
            // OnGUI is called once per frame here; Unity calls it at least twice per frame (layout
            // and repaint) plus once per input event.
            foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
                if (mb.isOn) Engine.Call(mb, "OnGUI");
            while (Engine.destroyQueue.Count > 0)
            {
                Object[] doomed = Engine.destroyQueue.ToArray();
                Engine.destroyQueue.Clear();
                foreach (Object o in doomed) Engine.DestroyNow(o);
            }
            Input.EndFrame();
            if (Engine.pendingLoad != null)
            {
                string level = Engine.pendingLoad;
                AsyncOperation[] ops = Engine.pendingOps.ToArray();
                Engine.pendingLoad = null;
                Engine.pendingOps.Clear();
                LoadScene(level);
                foreach (AsyncOperation op in ops) op.isDone = true;
            }
        }

        // Frames for that many real seconds (so it ends even with timeScale 0).
        public static void Run(float seconds, float dt = 0.02f)
        {
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < n; i++) Step(dt);
        }

        // A GameObject outside the scene: no messages reach it, Find does not see it; Instantiate clones it into
        // the scene. Objects parented under it become part of it.
        public static GameObject NewPrefab(string name)
        {
            var g = new GameObject(name);
            g.prefab = true;
            return g;
        }

        // The tap NGUI would deliver.
        public static bool Click(string name)
        {
            foreach (GameObject g in Engine.objects.ToArray())
            {
                if (g.prefab || g.destroyed || g.name != name || !g.activeInHierarchy) continue;
                Collider col = g.GetComponent<Collider>();
                if (col != null && !col.enabled) continue;
                g.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                return true;
            }
            return false;
        }

        public static void SetMouse(float x, float y, bool held) { Input.Set(x, y, held); }

        internal static void Write(string line)
        {
            if (!Quiet) Console.WriteLine(line);
            Logged?.Invoke(line);
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Component> pendingAwake = new List<Component>();
        internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        internal static int deferDepth;
        internal static long frame;
        internal static double time;
        internal static float deltaTime;
        internal static string pendingLoad;

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object's active state and `enabled`.
        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.go.prefab) return;
            if (!c.awoken && deferDepth > 0) { if (!pendingAwake.Contains(c)) pendingAwake.Add(c); return; }
            bool active = c.go.activeInHierarchy;
            var mb = c as MonoBehaviour;
            if (mb is null) { c.awoken |= active; return; }
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                active = c.go.activeInHierarchy;
            }
            bool on = active && mb.isEnabled && mb.awoken && !mb.destroyed;
            if (on != mb.isOn) { mb.isOn = on; Call(mb, on ? "OnEnable" : "OnDisable"); }
            if (!c.go.activeInHierarchy) StopCoroutines(mb);
        }

        internal static void RefreshTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) Refresh(c);
            foreach (Transform t in g.transform.children.ToArray()) RefreshTree(t.gameObject);
        }

        internal static void SetPrefab(Transform t, bool prefab)
        {
            t.gameObject.prefab = prefab;
            foreach (Transform c in t.children) SetPrefab(c, prefab);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, mb)) co.done = true;
        }

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject g)
            {
                if (g.destroyed) return;
                foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                foreach (Transform t in g.transform.children.ToArray()) DestroyNow(t.gameObject);
                Transform tr = g.transform;
                if (tr.par is not null) { tr.par.children.Remove(tr); tr.par = null; }
                tr.destroyed = g.destroyed = true;
                objects.Remove(g);
            }
            else if (o is Component c) { if (!(c is Transform)) DestroyComponent(c); }
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.isOn) { mb.isOn = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
            c.go.components.Remove(c);
            pendingAwake.Remove(c);
        }

        // ---- messages by reflection: private methods too, base classes' included.
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters
                        && !list.Any(o => o.GetParameters().Select(p => p.ParameterType).SequenceEqual(m.GetParameters().Select(p => p.ParameterType))))
                        list.Add(m);
            return methodCache[(type, name)] = list.ToArray();
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Methods(mb.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m != null) Invoke(mb, m, null);
        }

        // SendMessage to one object: every script on it that has the method; a method without a parameter
        // is called without the value. False when nothing received it.
        internal static bool Send(GameObject g, string name, object value)
        {
            if (g.prefab || g.destroyed || !g.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MethodInfo[] ms = Methods(mb.GetType(), name);
                MethodInfo m = (value == null ? null : ms.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                    ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms.FirstOrDefault();
                if (m == null) continue;
                any = true;
                Invoke(mb, m, value);
            }
            return any;
        }

        // An exception in a script is logged and the frame goes on, as in Unity; an IEnumerator method runs as a coroutine.
        static void Invoke(MonoBehaviour mb, MethodInfo m, object value)
        {
            object result;
            try { result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            catch (ArgumentException e) { Debug.LogException(e); return; }
            if (result is IEnumerator routine) mb.StartCoroutine(routine);
        }
    }
}
