// Stand-in for the Unity engine's object model (not Unity's code): objects, GameObjects,
// components and transforms, with only the members the game's scripts and the host call.
// The lifecycle that runs them (Awake, Start, Update, coroutines, scenes) is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects live in lists the host keeps: a GameObject registers itself when made and holds its
    /// Transform as its first component. Instantiate clones a whole tree and lets the host remap
    /// links through the map of originals to copies. Destroy marks objects dead at once, so the
    /// bool test turns false in the same frame, unlike Unity, which delays destruction until after
    /// the current Update loop.
    /// </summary>
    public class Object
    {
        string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>An object is true while it exists and has not been destroyed.</summary>
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject or a Component can be copied here, while Unity also instantiates
            // other objects such as a ScriptableObject.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = source.CloneTree(copies);
            copy.name = source.name + "(Clone)";
            foreach (object c in copies.Values) { if (c is Component k) Host.Remap(k, copies); }
            Host.AwakeAll(copy);
            return (T)copies[original];
        }

        public static void Destroy(Object o)
        {
            if (o is GameObject g) g.DestroyTree();
            else if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
        }

        public static void DestroyImmediate(Object o) => Destroy(o);

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component).gameObject;
            while (g.transform.parent != null) g = g.transform.parent.gameObject;
            g.keep = true;
        }

        public static Object FindObjectOfType(Type t) => Host.Live(t).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => Host.Live(typeof(T)).Cast<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool keep;
        bool active = true;

        /// <summary>Made for UI, with typeof(RectTransform), its transform is a RectTransform.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Host.Objects.Add(this);
            // Only RectTransform is read from types, and any other type given is not added, unlike
            // Unity, whose constructor adds a component for each type.
            Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (value) Host.AwakeAll(this);
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Host.Prepare(c);
            if (c is MonoBehaviour) Host.AwakeAll(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>This object and its descendants, depth first; inactive branches only when asked.</summary>
        internal IEnumerable<GameObject> Tree(bool includeInactive = true)
        {
            if (!includeInactive && !active) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
        }

        internal GameObject CloneTree(Dictionary<object, object> copies)
        {
            GameObject copy = (GameObject)MemberwiseClone();
            copy.keep = false;
            copy.components = new List<Component>();
            Host.Objects.Add(copy);
            copies[this] = copy;
            foreach (Component c in components)
            {
                Component k = c.Copy();
                k.gameObject = copy;
                copy.components.Add(k);
                copies[c] = k;
            }
            foreach (Transform child in transform.children) child.gameObject.CloneTree(copies).transform.SetParent(copy.transform);
            return copy;
        }

        internal void DestroyTree()
        {
            transform.SetParent(null);
            foreach (GameObject g in Tree().ToList())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                Host.Objects.Remove(g);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Clears the list first, then fills it, as Unity's does.</summary>
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        /// <summary>The copy that Instantiate starts from; links inside the hierarchy are mended after.</summary>
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);

        internal override Component Copy()
        {
            MonoBehaviour m = (MonoBehaviour)base.Copy();
            m.awoken = m.started = false;
            return m;
        }
    }

    public class Coroutine { }

    public class Transform : Component
    {
        Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>Setting the parent keeps the local position.</summary>
        public Transform parent { get => parentT; set => SetParent(value); }

        /// <summary>
        /// The local position stays, so the world position moves with the new parent, unlike Unity,
        /// where SetParent(p) and the parent setter keep the world position by default.
        /// </summary>
        public void SetParent(Transform p)
        {
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>World position: the sum of the local positions up the parents.</summary>
        public Vector3 position
        {
            // Parents' rotation and scale are left out, unlike Unity's world position.
            get => parentT == null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT == null ? value : value - parentT.position;
        }

        internal override Component Copy()
        {
            Transform t = (Transform)base.Copy();
            t.parentT = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 sizeDelta;
    }

    public class ScriptableObject : Object { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }
}
