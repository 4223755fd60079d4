// Stand-in for Unity's UnityEngine (engine core): Object, the base of everything the engine tracks:
// fake null after Destroy, Instantiate (deep clone of a GameObject hierarchy) and the Find look-ups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int instanceId = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public override string ToString() => destroyed ? "null" : $"{name} ({GetType().FullName})";
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) =>
            (other == null || other is Object) && Compare(this, other as Object);

        static bool Alive(Object o) => (object)o != null && !o.destroyed;

        // As Unity: a destroyed object equals null; two live objects are equal only when identical.
        static bool Compare(Object a, Object b)
        {
            if ((object)a == null) return !Alive(b);
            if ((object)b == null) return !Alive(a);
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) => Compare(a, b);
        public static bool operator !=(Object a, Object b) => !Compare(a, b);
        public static implicit operator bool(Object o) => Alive(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, true, position, rotation);

        /// <summary>Destroys a GameObject (with its children) or a component at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.QueueDestroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.FindAll<T>(false, true) is { Count: > 0 } l ? l[0] : null;
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => Engine.FindAll<T>(includeInactive, false).ToArray();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();

        public static Object FindAnyObjectByType(Type type) => Engine.FindAll<Object>(false, false).Find(type.IsInstanceOfType);

        // ---- Instantiate ----

        static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null)
            {
                // An object that is neither a GameObject nor a component is a shallow member copy
                // in this stub, so its reference fields are shared with the original; Unity copies
                // such an object through serialization.
                var copy = (Object)original.MemberwiseClone();
                copy.instanceId = ++nextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var clone = CloneObject(root, map, pairs);
            clone.name = root.name + "(Clone)";
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map, 0);
            var t = clone.transform;
            t.position = place ? position : root.transform.position;
            t.rotation = place ? rotation : root.transform.rotation;
            if (clone.activeInHierarchy) Engine.Propagate(clone, true);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            dst.activeSelfFlag = src.activeSelfFlag;
            map[src] = dst;
            foreach (var c in src.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = dst;
                dst.components.Add(copy);
                map[c] = copy;
                if (c is Transform st)
                {
                    var dt = (Transform)copy;
                    dt.localPosition = st.localPosition;
                    dt.localRotation = st.localRotation;
                    dt.localScale = st.localScale;
                }
                else pairs.Add((c, copy));
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneObject(child.gameObject, map, pairs);
                cc.transform.parentTransform = dst.transform;
                dst.transform.children.Add(cc.transform);
            }
            return dst;
        }

        static readonly Assembly StubAssembly = typeof(Object).Assembly;

        // Game classes: only what Unity serializes is copied (public or [SerializeField] fields of a
        // serializable type); other fields keep the fresh instance's initial value, as in Unity.
        // Stand-in classes of this assembly: every field is copied, so their state survives.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var type = src.GetType(); type != null && type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                bool all = type.Assembly == StubAssembly;
                foreach (var f in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!all && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                                 || !IsSerializable(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, all, depth));
                }
            }
        }

        static bool IsSystem(Type t)
        {
            var n = t.Assembly.GetName().Name;
            return n.StartsWith("System") || n == "mscorlib" || n == "netstandard";
        }

        static bool IsSerializableClass(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum
            && !IsSystem(t) && !typeof(Delegate).IsAssignableFrom(t);

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Assembly == StubAssembly) return true;
            Type element = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (element != null) return !element.IsArray && !(element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(element);
            return IsSerializableClass(t);
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool all, int depth)
        {
            // A null field of a serializable class stays null here, whereas Unity's serializer
            // fills such a field with a new default instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, all, depth + 1), i);
                return n;
            }
            if (t.IsGenericType)
            {
                var def = t.GetGenericTypeDefinition();
                if (def == typeof(List<>))
                {
                    var n = (IList)Activator.CreateInstance(t);
                    foreach (var e in (IList)v) n.Add(CopyValue(e, map, all, depth + 1));
                    return n;
                }
                if (all && (def == typeof(Dictionary<,>) || def == typeof(HashSet<>))) return Activator.CreateInstance(t, v);
            }
            if (t.Assembly == StubAssembly || !IsSerializableClass(t)) return v;
            // A class instance reached twice in one Instantiate maps to a single copy here, so
            // shared references stay shared; Unity's serializer, without SerializeReference, gives
            // each field its own copy.
            if (map.TryGetValue(v, out var done)) return done;
            var copy = t.IsValueType || t.GetConstructor(Type.EmptyTypes) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t);
            if (!t.IsValueType) map[v] = copy;
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
