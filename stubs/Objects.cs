// Stand-in for Unity's engine (UnityEngine), written for this project: not Unity's code.
// Objects, the component model, coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        static bool Alive(Object o) => (object)o != null && !o.destroyed;
        /// <summary>A destroyed object counts as null.</summary>
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object => Engine.Clone(original, parent);
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        /// <summary>
        /// This stub marks the root of the target's hierarchy as kept even when the target is a
        /// child, whereas Unity applies DontDestroyOnLoad only to root objects and warns for
        /// others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).Root.kept = true;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>Live objects get messages; objects of a scene being built or of a registered asset wait.</summary>
        internal bool live, kept;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.Created(this);
        }

        internal GameObject Root => transform.parent == null ? this : transform.parent.gameObject.Root;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal IEnumerable<GameObject> Tree => transform.children.SelectMany(c => c.gameObject.Tree).Prepend(this);

        public T AddComponent<T>() where T : Component => (T)Engine.Add(this, (Component)Activator.CreateInstance(typeof(T)));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// This stub searches the whole subtree, inactive objects included, unlike Unity, whose
        /// GetComponentInChildren&lt;T&gt;() skips inactive GameObjects by default.
        /// </summary>
        public T GetComponentInChildren<T>() => Tree.SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        public void SetActive(bool value) => Engine.SetActive(this, value);
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => GetComponent<T>() ?? (transform.parent == null ? default : transform.parent.GetComponentInParent<T>());
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        public Transform parent { get; private set; }

        public Vector3 position
        {
            // This stub only adds the parent offsets, unlike Unity, which also applies the
            // parent's rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>Keeps the world position.</summary>
        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs to the first yield at once.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Engine.resources.TryGetValue(path, out var asset) ? asset as T : null;
    }

    /// <summary>Until() answers, once the yield is made, whether the coroutine may go on.</summary>
    public class YieldInstruction
    {
        internal virtual Func<bool> Until()
        {
            int frame = Time.frameCount;
            return () => Time.frameCount > frame;
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
        internal override Func<bool> Until() => Engine.After(seconds);
    }

    /// <summary>The stand-in has no time scale, so this is WaitForSeconds.</summary>
    public sealed class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float seconds) : base(seconds) { }
    }

    public sealed class WaitWhile : YieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
        internal override Func<bool> Until() => () => !predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Func<bool> ready;
        internal bool done;
        internal override Func<bool> Until() => () => done;
    }
}
