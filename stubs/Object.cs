// A plain stand-in for Unity (UnityEngine's objects): Object, GameObject, Component, Behaviour and
// MonoBehaviour, written for this project from the scripts' calls. The scene they live in and the
// frame loop are in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null and converts to false, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null))
                Host.QueueDestroy(obj);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Host.Clone(original, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool isPrefab;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Host.Register(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Host.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    found.Add(t);
            return found.ToArray();
        }

        // The object itself first, then its active children depth first.
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(transform, found, true);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> found, bool first)
        {
            // The starting object is searched even when it is inactive, whereas Unity's
            // GetComponentInChildren returns a component only from an active GameObject.
            if (!first && !t.gameObject.activeSelf)
                return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children)
                Collect(child, found, false);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.SceneObjects())
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Host.SceneObjects())
                if (go.tag == tag && go.activeInHierarchy)
                    return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObject_;

        public GameObject gameObject
        {
            get { return gameObject_; }
            internal set { gameObject_ = value; }
        }

        public Transform transform
        {
            get { return gameObject_.transform; }
        }

        public override string name
        {
            get { return gameObject_.name; }
            set { gameObject_.name = value; }
        }

        public string tag
        {
            get { return gameObject_.tag; }
            set { gameObject_.tag = value; }
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Light light { get { return GetComponent<Light>(); } }

        public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject_.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject_.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject_.GetComponentsInChildren<T>(); }

        // Called on the copy that Instantiate makes, with the map from originals to copies.
        internal virtual void OnCloned(Component original, Func<object, object> remap)
        {
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so assigning it calls nothing, whereas in Unity enabled is a
        /// property whose setter calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal int resumeFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
