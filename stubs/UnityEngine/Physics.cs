// Stand-in for UnityEngine's Physics (Unity's engine is not available here): plain physics of world
// axis-aligned boxes (see Collider.cs). The engine loop calls Simulate once per fixed step.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Boxes this close count as touching, so a resting body keeps its contact.
        const float ContactSkin = 0.01f;
        // A body sunk this little into the top of a box is lifted onto it (seams between boxes, small lips).
        const float StepTolerance = 0.02f;
        const float Epsilon = 1e-4f;

        static readonly int[] ignoredLayers = new int[32];
        static Dictionary<PairKey, Pair> triggerPairs = new Dictionary<PairKey, Pair>();
        static Dictionary<PairKey, Pair> contactPairs = new Dictionary<PairKey, Pair>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // The project's layer collision matrix lives in its settings; the host sets it up through this.
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignoredLayers[layer1] |= 1 << layer2;
                ignoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                ignoredLayers[layer1] &= ~(1 << layer2);
                ignoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        // The nearest enabled non-trigger collider in the mask; like Unity, one that holds the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            float length = direction.magnitude;
            if (length == 0f)
            {
                return false;
            }
            Vector3 dir = direction / length;
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (RayBox(origin, dir, c.bounds, out float distance, out int axis)
                    && distance >= 0f && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    Vector3 normal = Vector3.zero;
                    normal[axis] = dir[axis] > 0f ? -1f : 1f;
                    hitInfo = new RaycastHit(c, origin + dir * distance, normal, distance);
                    found = true;
                }
            }
            return found;
        }

        public static void Simulate(float step)
        {
            var colliders = new List<Collider>();
            var owners = new List<Rigidbody>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled)
                {
                    colliders.Add(c);
                    owners.Add(c.attachedRigidbody);
                }
            }

            // Integrate parents before children, each from the pose it had when the step began.
            List<Rigidbody> bodies = Object.FindObjectsOfType<Rigidbody>().OrderBy(Depth).ToList();
            var startPositions = bodies.Select(b => b.transform.position).ToList();
            var startRotations = bodies.Select(b => b.transform.rotation).ToList();
            var moves = new Dictionary<Rigidbody, Vector3>(ReferenceEqualityComparer.Instance);
            for (int i = 0; i < bodies.Count; i++)
            {
                Vector3 delta = bodies[i].Integrate(startPositions[i], startRotations[i], step);
                if (!bodies[i].isKinematic)
                {
                    moves[bodies[i]] = delta;
                }
            }

            Bounds[] boxes = colliders.Select(c => c.bounds).ToArray();
            foreach (Rigidbody b in moves.Keys)
            {
                Resolve(b, moves[b], colliders, owners, boxes);
            }

            // Contacts: a collider of a dynamic body touching a solid collider of anything else.
            var contacts = new Dictionary<PairKey, Pair>();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (colliders[i].isTrigger || owners[i] == null || !moves.ContainsKey(owners[i]))
                {
                    continue;
                }
                Bounds a = boxes[i];
                a.extents += Vector3.one * ContactSkin;
                for (int j = 0; j < colliders.Count; j++)
                {
                    var key = new PairKey(colliders[i], colliders[j]);
                    if (Solid(i, j, colliders, owners) && a.Intersects(boxes[j]) && !contacts.ContainsKey(key))
                    {
                        var pair = new Pair(colliders[i], owners[i], colliders[j], owners[j]);
                        Touch(boxes[i], boxes[j], out pair.point, out pair.normal);
                        contacts[key] = pair;
                    }
                }
            }

            // Triggers: one side a trigger, one side with a Rigidbody (kinematic too), not both of one body.
            var triggers = new Dictionary<PairKey, Pair>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && (owners[i] != null || owners[j] != null)
                        && !ReferenceEquals(owners[i], owners[j]) && !Ignored(colliders[i], colliders[j])
                        && boxes[i].Intersects(boxes[j]))
                    {
                        triggers[new PairKey(colliders[i], colliders[j])] = new Pair(colliders[i], owners[i], colliders[j], owners[j]);
                    }
                }
            }

            var previousTriggers = triggerPairs;
            var previousContacts = contactPairs;
            triggerPairs = triggers;
            contactPairs = contacts;
            Dispatch(previousTriggers, triggers, "OnTrigger", false);
            Dispatch(previousContacts, contacts, "OnCollision", true);
        }

        static int Depth(Rigidbody body)
        {
            int depth = 0;
            for (Transform t = body.transform.parent; t != null; t = t.parent)
            {
                depth++;
            }
            return depth;
        }

        static bool Ignored(Collider a, Collider b) => (ignoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0;

        static bool Solid(int i, int j, List<Collider> colliders, List<Rigidbody> owners) =>
            !colliders[j].isTrigger && !ReferenceEquals(owners[i], owners[j]) && !Ignored(colliders[i], colliders[j]);

        // Pushes a dynamic body's solid colliders out of every other solid collider and takes away its velocity
        // into them. The box is pushed back along the axis it came in by (swept over this step's move, which also
        // stops it passing through a thin box), or along the axis of least penetration if it was already inside.
        static void Resolve(Rigidbody body, Vector3 move, List<Collider> colliders, List<Rigidbody> owners, Bounds[] boxes)
        {
            for (int iteration = 0; iteration < 4; iteration++)
            {
                bool pushed = false;
                for (int i = 0; i < colliders.Count; i++)
                {
                    if (!ReferenceEquals(owners[i], body) || colliders[i].isTrigger)
                    {
                        continue;
                    }
                    for (int j = 0; j < colliders.Count; j++)
                    {
                        if (!Solid(i, j, colliders, owners) || !Push(boxes[i], boxes[j], move, out Vector3 push))
                        {
                            continue;
                        }
                        body.transform.position += push;
                        // Whatever lies under the body's transform moved with it.
                        for (int k = 0; k < boxes.Length; k++)
                        {
                            boxes[k] = colliders[k].bounds;
                        }
                        move += push;
                        Vector3 normal = push.normalized;
                        float into = Vector3.Dot(body.velocity, normal);
                        if (into < 0f)
                        {
                            body.velocity -= normal * into;
                        }
                        pushed = true;
                    }
                }
                if (!pushed)
                {
                    return;
                }
            }
        }

        static bool Push(Bounds a, Bounds b, Vector3 move, out Vector3 push)
        {
            push = Vector3.zero;
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            bool overlapping = true;
            for (int k = 0; k < 3; k++)
            {
                overlapping &= aMax[k] - bMin[k] > Epsilon && bMax[k] - aMin[k] > Epsilon;
            }
            if (overlapping && bMax.y - aMin.y <= StepTolerance)
            {
                push.y = bMax.y - aMin.y;
                return true;
            }

            // The box's centre at the step's start against b grown by the box's extents (less a hair, so that
            // sliding along a face it touches does not count).
            var grown = new Bounds(b.center, b.size + a.size - Vector3.one * (2f * Epsilon));
            if (RayBox(a.center - move, move, grown, out float entry, out int axis) && entry >= -Epsilon && entry <= 1f
                && move[axis] != 0f)
            {
                push[axis] = move[axis] > 0f ? bMin[axis] - aMax[axis] : bMax[axis] - aMin[axis];
                return true;
            }
            if (!overlapping)
            {
                return false;
            }
            float least = float.MaxValue;
            for (int k = 0; k < 3; k++)
            {
                if (aMax[k] - bMin[k] < least)
                {
                    least = aMax[k] - bMin[k];
                    push = Vector3.zero;
                    push[k] = -least;
                }
                if (bMax[k] - aMin[k] < least)
                {
                    least = bMax[k] - aMin[k];
                    push = Vector3.zero;
                    push[k] = least;
                }
            }
            return true;
        }

        // Slab test of origin + direction·t; entry is the t where the ray enters the box (negative when it
        // starts inside) and axis the axis of the face it enters by.
        static bool RayBox(Vector3 origin, Vector3 direction, Bounds box, out float entry, out int axis)
        {
            entry = float.NegativeInfinity;
            axis = 0;
            float exit = float.PositiveInfinity;
            Vector3 min = box.min, max = box.max;
            for (int k = 0; k < 3; k++)
            {
                if (direction[k] == 0f)
                {
                    if (origin[k] <= min[k] || origin[k] >= max[k])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[k] - origin[k]) / direction[k];
                float t2 = (max[k] - origin[k]) / direction[k];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > entry)
                {
                    entry = t1;
                    axis = k;
                }
                exit = Mathf.Min(exit, t2);
            }
            return entry < exit && exit > 0f;
        }

        static void Dispatch(Dictionary<PairKey, Pair> previous, Dictionary<PairKey, Pair> current, string prefix, bool collision)
        {
            var events = new List<(Pair pair, string message)>();
            foreach (var entry in previous)
            {
                // Like Unity, no Exit for a pair whose collider was destroyed, deactivated or disabled.
                if (!current.ContainsKey(entry.Key) && !Gone(entry.Value.a) && !Gone(entry.Value.b))
                {
                    events.Add((entry.Value, prefix + "Exit"));
                }
            }
            foreach (var entry in current)
            {
                events.Add((entry.Value, prefix + (previous.ContainsKey(entry.Key) ? "Stay" : "Enter")));
            }
            foreach (var (pair, message) in events)
            {
                if (collision)
                {
                    bool exit = message.EndsWith("Exit");
                    var contactA = exit ? new ContactPoint[0] : new[] { new ContactPoint(pair.point, pair.normal) };
                    var contactB = exit ? new ContactPoint[0] : new[] { new ContactPoint(pair.point, -pair.normal) };
                    Send(pair.a, pair.bodyA, message, new Collision(pair.b, pair.bodyB, contactA));
                    Send(pair.b, pair.bodyB, message, new Collision(pair.a, pair.bodyA, contactB));
                }
                else
                {
                    Send(pair.a, pair.bodyA, message, pair.b);
                    Send(pair.b, pair.bodyB, message, pair.a);
                }
            }
        }

        static bool Gone(Collider c) => c == null || !c.enabled || !c.gameObject.activeInHierarchy;

        // To the collider's object and, when the Rigidbody is on another object, to the Rigidbody's too.
        static void Send(Collider self, Rigidbody body, string message, object value)
        {
            if (self == null || !self.gameObject.activeInHierarchy)
            {
                return;
            }
            self.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
            if (body != null && !ReferenceEquals(body.gameObject, self.gameObject) && body.gameObject.activeInHierarchy)
            {
                body.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
            }
        }

        // The middle of the boxes' shared region (grown by the skin) and the normal of the face of b that a
        // touches: the axis along which they overlap least, pointing toward a.
        static void Touch(Bounds a, Bounds b, out Vector3 point, out Vector3 normal)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            point = Vector3.zero;
            normal = Vector3.zero;
            float least = float.MaxValue;
            for (int k = 0; k < 3; k++)
            {
                point[k] = (Mathf.Max(aMin[k], bMin[k]) + Mathf.Min(aMax[k], bMax[k])) * 0.5f;
                float below = aMax[k] - bMin[k], above = bMax[k] - aMin[k];
                if (Mathf.Min(below, above) < least)
                {
                    least = Mathf.Min(below, above);
                    normal = Vector3.zero;
                    normal[k] = above < below ? 1f : -1f;
                }
            }
        }

        sealed class Pair
        {
            public readonly Collider a, b;
            public readonly Rigidbody bodyA, bodyB;
            public Vector3 point, normal;

            public Pair(Collider a, Rigidbody bodyA, Collider b, Rigidbody bodyB)
            {
                this.a = a;
                this.bodyA = bodyA;
                this.b = b;
                this.bodyB = bodyB;
            }
        }

        // An unordered pair of colliders, compared by reference.
        readonly struct PairKey : System.IEquatable<PairKey>
        {
            readonly Collider a, b;

            public PairKey(Collider a, Collider b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(PairKey other) =>
                (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b))
                || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));

            public override bool Equals(object obj) => obj is PairKey other && Equals(other);

            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }
    }
}
