// Stand-in for Unity's UnityEngine (engine core): Component, Behaviour and MonoBehaviour. The engine
// calls their messages (Awake, OnEnable, Start, Update, ...) by name; see Engine.cs.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, started, enabledSent;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }
        public string tag { get => owner.tag; set => owner.tag = value; }

        public bool CompareTag(string tag) => owner.CompareTag(tag);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => owner.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool enabledSelf = true;

        /// <summary>Switching it on an active object sends OnEnable / OnDisable.</summary>
        public virtual bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => enabledSelf && owner != null && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public static void print(object message) => Debug.Log(message);
    }
}
