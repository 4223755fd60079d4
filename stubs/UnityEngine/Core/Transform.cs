// Stand-in for Unity's UnityEngine (engine core): Transform (hierarchy, position, scale, rotation
// about z only, which is all a 2D game turns) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Vector3 localScl = new Vector3(1f, 1f, 1f);
        float localAngle; // degrees about z

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        /// <summary>
        /// Only the z angle is kept: a rotation about x or y set here is lost, unlike Unity, which
        /// stores the whole quaternion.
        /// </summary>
        public Quaternion localRotation { get => FromAngle(localAngle); set => localAngle = ToAngle(value); }

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        float ParentAngle => parentTransform?.WorldAngle ?? 0f;
        float WorldAngle => localAngle + ParentAngle;

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null) return localScl;
                var p = parentTransform.lossyScale;
                return new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
            }
        }

        /// <summary>World position: parent.position + parent.rotation * (parent.lossyScale * localPosition).</summary>
        public Vector3 position
        {
            get
            {
                if (parentTransform == null) return localPos;
                var p = parentTransform.position;
                var s = parentTransform.lossyScale;
                float a = parentTransform.WorldAngle * MathF.PI / 180f, cos = MathF.Cos(a), sin = MathF.Sin(a);
                float x = localPos.x * s.x, y = localPos.y * s.y;
                return new Vector3(p.x + cos * x - sin * y, p.y + sin * x + cos * y, p.z + localPos.z * s.z);
            }
            set
            {
                if (parentTransform == null) { localPos = value; return; }
                var p = parentTransform.position;
                var s = parentTransform.lossyScale;
                float a = parentTransform.WorldAngle * MathF.PI / 180f, cos = MathF.Cos(a), sin = MathF.Sin(a);
                float dx = value.x - p.x, dy = value.y - p.y;
                localPos = new Vector3(Div(cos * dx + sin * dy, s.x), Div(-sin * dx + cos * dy, s.y), Div(value.z - p.z, s.z));
            }
        }

        public Quaternion rotation { get => FromAngle(WorldAngle); set => localAngle = ToAngle(value) - ParentAngle; }

        public Vector3 eulerAngles
        {
            get => new Vector3(0f, 0f, ((WorldAngle % 360f) + 360f) % 360f);
            set => localAngle = value.z - ParentAngle;
        }

        /// <summary>
        /// Ignores eulers.x and eulers.y, unlike Unity, which turns about all three axes.
        /// </summary>
        public void Rotate(Vector3 eulers) => localAngle += eulers.z;

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>worldPositionStays keeps world position, rotation and scale (localScale changes under a scaled parent).</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform) return;
            for (var t = p; t != null; t = t.parentTransform)
                if (t == this) return;
            bool wasActive = owner.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            float angle = WorldAngle;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                localAngle = angle - ParentAngle;
                var ps = p?.lossyScale ?? new Vector3(1f, 1f, 1f);
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ActivationChanged(owner, wasActive);
        }

        /// <summary>Finds a child by name, or a descendant by path "a/b" (inactive ones too).</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        static Quaternion FromAngle(float degrees)
        {
            float half = degrees * MathF.PI / 360f;
            return new Quaternion(0f, 0f, MathF.Sin(half), MathF.Cos(half));
        }

        static float ToAngle(Quaternion q) => 2f * MathF.Atan2(q.z, q.w) * 180f / MathF.PI;
    }

    public class RectTransform : Transform
    {
        /// <summary>Kept as the local x/y position (anchors are not modelled).</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
