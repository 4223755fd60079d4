// Stand-in for Unity's UnityEngine (engine core): GameObject, a named, tagged holder of components
// with active state, component look-ups, SendMessage and the scene-wide Find functions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool dontDestroyOnLoad;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform) components.Add(new Transform { owner = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentTransform)
                    if (!t.owner.activeSelfFlag) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            Engine.ActivationChanged(this, was);
        }

        /// <summary>
        /// Any string is compared as it stands in this stub, and a tag that is not defined gives
        /// false; Unity reports an error for a tag that is not defined in the tag manager.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                // Only a RectTransform can replace the plain Transform, taking over its place and state.
                var old = transform;
                if (type.IsInstanceOfType(old)) return old;
                var rt = (Transform)Activator.CreateInstance(type, true);
                rt.owner = this;
                rt.localPosition = old.localPosition;
                rt.localRotation = old.localRotation;
                rt.localScale = old.localScale;
                rt.parentTransform = old.parentTransform;
                rt.children.AddRange(old.children);
                foreach (var c in rt.children) c.parentTransform = rt;
                if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
                components[0] = rt;
                old.destroyed = true;
                return rt;
            }
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.owner = this;
            components.Add(comp);
            if (activeInHierarchy) Engine.Activate(comp);
            return comp;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found, true);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found, false);
            return found.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parentTransform)
            {
                if (!includeInactive && !t.owner.activeInHierarchy) continue;
                var c = t.owner.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // Depth first, this object first; inactive objects (and so their children) are skipped
        // unless includeInactive.
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components)
            {
                if (c is not T t) continue;
                found.Add(t);
                if (firstOnly) return;
            }
            foreach (var child in go.transform.children)
            {
                Collect(child.owner, includeInactive, found, firstOnly);
                if (firstOnly && found.Count > 0) return;
            }
        }

        /// <summary>
        /// Calls the method of that name (any access, 0 or 1 parameter) on every component of this
        /// object, disabled ones too; nothing happens while the object is inactive.
        /// </summary>
        public void SendMessage(string methodName, object value = null) => Engine.SendMessage(this, methodName, value);

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.objects)
                if (!go.destroyed && go.activeInHierarchy && go.name == name) return go;
            if (!name.Contains('/')) return null;
            // A path "Root/Child/Grandchild": the first part names a root object.
            var parts = name.TrimStart('/').Split('/', 2);
            foreach (var go in Engine.objects)
            {
                if (go.destroyed || go.transform.parent != null || go.name != parts[0]) continue;
                var t = go.transform.Find(parts[1]);
                if (t != null && t.owner.activeInHierarchy) return t.owner;
            }
            return null;
        }

        /// <summary>
        /// A tag that no object carries gives null in this stub, including a tag that was never
        /// defined, unlike Unity, which throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.Find(go => !go.destroyed && go.activeInHierarchy && go.tag == tag);

        /// <summary>
        /// Any tag that matches nothing gives an empty array in this stub; Unity throws a
        /// UnityException when the tag is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(go => !go.destroyed && go.activeInHierarchy && go.tag == tag).ToArray();
    }
}
