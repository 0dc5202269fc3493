// Stand-in for UnityEngine.GameObject: active state, tag, layer and the component list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        internal bool isAsset;
        bool active = true;
        Transform ownTransform;

        /// <summary>
        /// Any string is accepted, and CompareTag is plain string equality, whereas Unity throws
        /// when a tag not defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, Engine.buildingAssets, components) { }

        internal GameObject(string name, bool asAsset, Type[] types)
        {
            this.name = name;
            isAsset = asAsset;
            ownTransform = types.Any(t => typeof(RectTransform).IsAssignableFrom(t)) ? new RectTransform() : new Transform();
            Attach(ownTransform);
            Engine.Register(this);
            foreach (Type t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return ownTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = ownTransform; t != null; t = t.parent) if (!t.gameObject.active) return false;
                return true;
            }
        }
        /// <summary>
        /// This is always the active scene, unlike Unity, which gives the scene the object is in.
        /// </summary>
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }
        internal bool InScene
        {
            get { GameObject root = ownTransform.root.gameObject; return !root.isAsset && !root.destroyed; }
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was && !activeInHierarchy) Engine.Deactivated(this);
            else if (!was && activeInHierarchy) Activate();
        }

        internal void Activate()
        {
            if (InScene && activeInHierarchy) Engine.Activated(this);
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        // ---- Components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(ownTransform is RectTransform))
            {
                var rt = new RectTransform();
                ownTransform.MoveTo(rt);
                components[components.IndexOf(ownTransform)] = rt;
                rt.owner = this;
                ownTransform = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.OnAdded();
            if (InScene && activeInHierarchy) Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(ownTransform, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeSelf) return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children) Collect(child, includeInactive, found);
        }
        /// <summary>
        /// Searches every ancestor whatever its active state, whereas Unity's overload without
        /// includeInactive skips inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = ownTransform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
        public T[] GetComponentsInParent<T>()
        {
            var found = new List<T>();
            for (Transform t = ownTransform; t != null; t = t.parent) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour) Engine.CallMethod(c, methodName, value);
        }

        // ---- Finders
        public static GameObject Find(string name)
        {
            // Compares the whole name only, while Unity reads a name containing a slash as a path
            // through the hierarchy.
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}
