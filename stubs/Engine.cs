// Stand-in for Unity's engine (UnityEngine), written for this project: not Unity's code.
// The frame loop, the object lifecycle and its messages, scenes, and the host calls of the Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Host calls, not Unity API: what the Unity player does for a game. Each frame runs input,
    /// Start, trigger contacts, Update, coroutines, then destroys and scene loads.
    /// </summary>
    public static class Engine
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
        internal static Scene activeScene;
        internal static int sceneToLoad = -1;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static List<GameObject> collecting;
        static bool dormant, pointerMoved;
        static Vector2 pointer;

        public static bool Running { get; private set; }

        /// <summary>Adds a scene to the build list, or replaces the one of that name.</summary>
        public static void AddScene(string name, Action build)
        {
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0) scenes.Add((name, build));
            else scenes[index] = (name, build);
        }

        /// <summary>Builds a Resources asset dormant: it gets no messages; Instantiate makes live copies.</summary>
        public static void AddResource(string path, Func<Object> build)
        {
            dormant = true;
            try { resources[path] = build(); }
            finally { dormant = false; }
        }

        /// <summary>Clears the world of an earlier run, runs the BeforeSceneLoad methods, loads scene 0, then the others.</summary>
        public static void Start(Assembly game)
        {
            foreach (var g in objects.ToList()) if (g.transform.parent == null) DestroyNow(g);
            routines.Clear(); doomed.Clear(); contacts.Clear(); loading.Clear();
            sceneToLoad = -1;
            pointerMoved = false;
            Time.frameCount = 0;
            Running = true;
            Mouse.current = new Mouse();
            Keyboard.current = new Keyboard();
            var init = game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))).ToList();
            void Run(RuntimeInitializeLoadType type)
            {
                foreach (var m in init.Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType == type))
                    m.Invoke(null, null);
            }
            Run(RuntimeInitializeLoadType.BeforeSceneLoad);
            Load(0);
            Run(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            foreach (var button in new ButtonControl[] { Mouse.current.leftButton, Mouse.current.rightButton, Keyboard.current.escapeKey })
                if (button.wasPressedThisFrame) InputAction.Raise(button.path, 1f);
            if (pointerMoved) InputAction.Raise("<Mouse>/position", pointer);
            pointerMoved = false;

            foreach (var b in Behaviours()) if (!b.started && Active(b)) { b.started = true; Send(b, "Start"); }
            Triggers();
            foreach (var b in Behaviours()) if (b.started && Active(b)) Send(b, "Update");
            foreach (var c in routines.ToList()) if (!c.done && c.ready()) Step(c);
            routines.RemoveAll(c => c.done);

            while (doomed.Count > 0)
            {
                var o = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(o);
            }
            foreach (var op in loading.ToList())
            {
                op.progress = 0.9f;
                if (!op.allowSceneActivation) continue;
                loading.Remove(op);
                op.progress = 1f;
                sceneToLoad = op.sceneIndex;
            }
            if (sceneToLoad >= 0) Load(sceneToLoad);
        }

        /// <summary>Moves the pointer to screen pixels (1920x1080); actions bound to its position see it next frame.</summary>
        public static void MovePointer(Vector2 screen)
        {
            pointer = screen;
            pointerMoved = true;
        }

        /// <summary>The button reads as pressed during the next frame.</summary>
        public static void Press(ButtonControl button) => button.pressedFrame = Time.frameCount + 1;

        /// <summary>Sets a serialized field as deserialising does.</summary>
        public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

        public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

        static FieldInfo Field(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, Members) is FieldInfo f) return f;
            throw new MissingFieldException(target.GetType().Name, name);
        }

        internal static void Quit()
        {
            foreach (var b in Behaviours()) if (Active(b)) Send(b, "OnApplicationQuit");
            Running = false;
        }

        internal static T Find<T>() where T : Behaviour =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault(c => c.enabled);

        static List<MonoBehaviour> Behaviours() => objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        static bool Active(Behaviour b) => b && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        static void Send(Component c, string message, params object[] args)
        {
            if (c is not MonoBehaviour) return;
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = key.Item1; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, Members);
                methods[key] = method;
            }
            try { method?.Invoke(c, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static void Created(GameObject g)
        {
            if (dormant) return;
            if (collecting != null) collecting.Add(g);
            else
            {
                g.live = true;
                objects.Add(g);
            }
        }

        internal static Component Add(GameObject g, Component c)
        {
            c.gameObject = g;
            g.components.Add(c);
            if (g.live && g.activeInHierarchy) Awaken(c);
            return c;
        }

        static List<GameObject> Collect(Action build)
        {
            var outer = collecting;
            collecting = new List<GameObject>();
            try
            {
                build();
                return collecting;
            }
            finally { collecting = outer; }
        }

        /// <summary>Awake and OnEnable run once the whole set is built.</summary>
        static void Wake(List<GameObject> made)
        {
            foreach (var g in made)
            {
                g.live = true;
                objects.Add(g);
            }
            foreach (var g in made) if (g.activeInHierarchy) foreach (var c in g.components.ToList()) Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            Send(c, "Awake");
            if (c is Behaviour { enabled: true }) Send(c, "OnEnable");
        }

        internal static void SetActive(GameObject g, bool value)
        {
            var tree = g.Tree.ToList();
            var was = tree.Select(t => t.activeInHierarchy).ToList();
            g.activeSelf = value;
            if (!g.live) return;
            for (int i = 0; i < tree.Count; i++)
            {
                if (tree[i].activeInHierarchy == was[i]) continue;
                foreach (var c in tree[i].components.ToList())
                {
                    if (value && !c.awoken) Awaken(c);
                    else if (c is Behaviour { enabled: true }) Send(c, value ? "OnEnable" : "OnDisable");
                    if (!value) StopRoutines(c);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.awoken && b.gameObject.activeInHierarchy) Send(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        internal static void Destroy(Object o)
        {
            if (o && !doomed.Contains(o)) doomed.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is Component component)
            {
                Kill(component);
                component.gameObject.components.Remove(component);
                return;
            }
            var g = (GameObject)o;
            foreach (var t in g.Tree.Reverse().ToList())
            {
                foreach (var c in t.components.ToList()) Kill(c);
                t.destroyed = true;
                objects.Remove(t);
            }
            g.transform.SetParent(null);
        }

        static void Kill(Component c)
        {
            if (c.destroyed) return;
            if (c.awoken)
            {
                if (c is Behaviour { enabled: true } && c.gameObject.activeInHierarchy) Send(c, "OnDisable");
                Send(c, "OnDestroy");
            }
            c.destroyed = true;
            StopRoutines(c);
        }

        static void Load(int index)
        {
            sceneToLoad = -1;
            foreach (var g in objects.ToList()) if (g.transform.parent == null && !g.kept) DestroyNow(g);
            activeScene = new Scene(scenes[index].name, index);
            Wake(Collect(scenes[index].build));
            SceneManager.Loaded(activeScene);
        }

        /// <summary>Clones the hierarchy and its components' serialized fields, pointing references inside it at the clones.</summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var made = Collect(() => CopyTree(source, null, map));
            foreach (var (from, to) in map) if (from is Component) CopyFields(from, to, map);
            var root = (GameObject)map[source];
            root.name += "(Clone)";
            root.transform.SetParent(parent);
            Wake(made);
            return (T)map[original];
        }

        static void CopyTree(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name) { activeSelf = from.activeSelf };
            map[from] = to;
            map[from.transform] = to.transform;
            to.transform.SetParent(parent);
            to.transform.localPosition = from.transform.localPosition;
            foreach (var c in from.components.Skip(1)) map[c] = Add(to, (Component)Activator.CreateInstance(c.GetType()));
            foreach (var child in from.transform.children.ToList()) CopyTree(child.gameObject, to.transform, map);
        }

        /// <summary>
        /// Unlike Unity's Instantiate, this copies every public or SerializeField instance field,
        /// including public fields marked NonSerialized.
        /// </summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(Members))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        /// <summary>
        /// A Dictionary or an array comes back as is, so the clone shares it with the original.
        /// Unity's Instantiate gives the clone its own copy of a serialized array and leaves a
        /// Dictionary field at its initial value, since Unity does not serialize dictionaries.
        /// </summary>
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var clone) ? clone : o;
            if (value is not IList list || !value.GetType().IsGenericType) return value;
            var copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (var item in list) copy.Add(Remap(item, map));
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (c.routine.MoveNext()) c.ready = (c.routine.Current as YieldInstruction ?? new YieldInstruction()).Until();
                else c.done = true;
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogError(e);
            }
        }

        static void StopRoutines(Component c)
        {
            foreach (var r in routines) if (ReferenceEquals(r.owner, c)) r.done = true;
        }

        internal static Func<bool> After(float seconds)
        {
            float end = Time.time + seconds;
            return () => Time.time >= end - 1e-4f;
        }

        /// <summary>Each frame a pair that starts to overlap, one of them a trigger, sends OnTriggerEnter2D to both objects.</summary>
        static void Triggers()
        {
            // Unlike Unity, no Rigidbody2D is needed for trigger messages, and overlap is tested
            // by distance once per frame before Update rather than in the physics step. Only
            // OnTriggerEnter2D is sent: a pair that stays overlapping gets no OnTriggerStay2D, and
            // one that separates gets no OnTriggerExit2D.
            var colliders = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !a.Touches(b)) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    foreach (var c in a.gameObject.components.ToList()) Send(c, "OnTriggerEnter2D", b);
                    foreach (var c in b.gameObject.components.ToList()) Send(c, "OnTriggerEnter2D", a);
                }
            contacts = now;
        }
    }
}
