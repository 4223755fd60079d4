// Stand-in for Unity's Physics2D module (Physics2D, Rigidbody2D): the step applies MovePosition
// targets and sends the trigger messages; overlap queries over the enabled colliders.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        static readonly List<Collider2D> colliders = new List<Collider2D>();   // enabled, in order of enabling
        static readonly List<Rigidbody2D> moving = new List<Rigidbody2D>();     // bodies with a MovePosition target
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>(new PairComparer());

        internal static void Register(Collider2D c) { if (!colliders.Contains(c)) colliders.Add(c); }
        internal static void Unregister(Collider2D c) => colliders.Remove(c);
        internal static void Moved(Rigidbody2D body) { if (!moving.Contains(body)) moving.Add(body); }

        /// <summary>The live colliders (enabled, active in hierarchy, not destroyed), as a snapshot.</summary>
        internal static List<Collider2D> Colliders()
        {
            colliders.RemoveAll(c => c == null);
            return colliders.FindAll(c => c.Live);
        }

        /// <summary>
        /// One physics step: bodies move to their MovePosition targets, then OnTriggerEnter2D / Stay2D /
        /// Exit2D(Collider2D other) go to each collider's object (and its body's object when different)
        /// for the pairs with a trigger that start, go on or end overlapping. Exit is also sent when one
        /// of the pair is disabled or destroyed. Colliders of one Rigidbody2D never pair.
        /// </summary>
        public static bool Simulate(float step)
        {
            foreach (Rigidbody2D body in moving.ToArray())
                body.ApplyMove();
            moving.Clear();

            List<Collider2D> live = Colliders();
            var shapes = new Shape[live.Count];
            var bodies = new Rigidbody2D[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                shapes[i] = live[i].WorldShape();
                bodies[i] = live[i].attachedRigidbody;
            }
            var now = new HashSet<(Collider2D, Collider2D)>(new PairComparer());
            var order = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                    if ((live[i].isTrigger || live[j].isTrigger) && !Collider2D.Siblings(bodies[i], bodies[j])
                        && Shape.Overlap(shapes[i], shapes[j]) && now.Add((live[i], live[j])))
                        order.Add((live[i], live[j]));

            HashSet<(Collider2D, Collider2D)> before = touching;
            touching = now;
            foreach ((Collider2D a, Collider2D b) in before)
                if (!now.Contains((a, b))) Send("OnTriggerExit2D", a, b);
            foreach ((Collider2D a, Collider2D b) in order)
                Send(before.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D", a, b);
            return true;
        }

        static void Send(string message, Collider2D a, Collider2D b)
        {
            SendTo(message, a, b);
            SendTo(message, b, a);
        }

        static void SendTo(string message, Collider2D self, Collider2D other)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            go.SendMessage(message, other);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != go) body.gameObject.SendMessage(message, other);
        }

        /// <summary>Colliders on the layers of layerMask touching the circle, triggers included; returns the count written.</summary>
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            int n = 0;
            foreach (Collider2D c in Colliders())
            {
                if (n >= results.Length) break;
                if (((1 << c.gameObject.layer) & layerMask) != 0 && c.WorldShape().CircleHits(point.x, point.y, radius))
                    results[n++] = c;
            }
            return n;
        }

        /// <summary>Unordered pairs compared by reference.</summary>
        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) p, (Collider2D, Collider2D) q) =>
                (ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2)) ||
                (ReferenceEquals(p.Item1, q.Item2) && ReferenceEquals(p.Item2, q.Item1));

            public int GetHashCode((Collider2D, Collider2D) p) =>
                RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
        }
    }

    public sealed class Rigidbody2D : Component
    {
        bool hasTarget;
        Vector2 target;

        /// <summary>Set by the scene (the game moves only kinematic bodies).</summary>
        public bool isKinematic { get; set; }

        /// <summary>The transform's x/y; setting it moves the transform at once (z is kept).</summary>
        public Vector2 position
        {
            get => transform.position;
            set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }

        /// <summary>Moves the body to position during the next physics step (the last call of a step wins).</summary>
        public void MovePosition(Vector2 position)
        {
            target = position;
            hasTarget = true;
            Physics2D.Moved(this);
        }

        internal void ApplyMove()
        {
            if (this == null || !hasTarget) return;
            hasTarget = false;
            if (gameObject.activeInHierarchy) position = target;
        }
    }
}
