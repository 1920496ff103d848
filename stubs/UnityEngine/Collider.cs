// Stand-in for UnityEngine's colliders, Collision, RaycastHit and Bounds (Unity's engine is not available here).
// Every collider is a world axis-aligned box: the box of its local shape taken through its transform.
using System.Globalization;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Transform t = transform;
                Vector3 scale = t.lossyScale;
                Quaternion rot = t.rotation;
                Vector3 e = local.extents;
                Vector3 ex = rot * new Vector3(e.x * Mathf.Abs(scale.x), 0f, 0f);
                Vector3 ey = rot * new Vector3(0f, e.y * Mathf.Abs(scale.y), 0f);
                Vector3 ez = rot * new Vector3(0f, 0f, e.z * Mathf.Abs(scale.z));
                Vector3 worldExtents = new Vector3(
                    Mathf.Abs(ex.x) + Mathf.Abs(ey.x) + Mathf.Abs(ez.x),
                    Mathf.Abs(ex.y) + Mathf.Abs(ey.y) + Mathf.Abs(ez.y),
                    Mathf.Abs(ex.z) + Mathf.Abs(ey.z) + Mathf.Abs(ez.z));
                return new Bounds(t.position + rot * Vector3.Scale(local.center, scale), worldExtents * 2f);
            }
        }

        internal virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds localBounds => new Bounds(center, size);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override Bounds localBounds
        {
            get
            {
                Vector3 size = Vector3.one * (2f * radius);
                size[direction] = Mathf.Max(height, 2f * radius);
                return new Bounds(center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        /// <summary>
        /// A MeshCollider without a mesh gets a zero-size box at its transform here. In Unity it
        /// has no shape to collide with.
        /// </summary>
        internal override Bounds localBounds => sharedMesh != null ? sharedMesh.bounds : base.localBounds;
    }

    public class Collision
    {
        readonly Collider m_Collider;
        readonly Rigidbody m_Rigidbody;
        readonly ContactPoint[] m_Contacts;

        internal Collision(Collider other, Rigidbody otherBody, ContactPoint[] contacts)
        {
            m_Collider = other;
            m_Rigidbody = otherBody;
            m_Contacts = contacts;
        }

        public Collider collider => m_Collider;
        // As in Unity, the other side's Rigidbody's object when it has one.
        public GameObject gameObject => m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject;
        public int contactCount => m_Contacts.Length;
        public ContactPoint GetContact(int index) => m_Contacts[index];
    }

    // The normal points away from the other collider, toward the one that receives the message.
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public struct RaycastHit
    {
        Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;

        // As in Unity, the transform of the hit collider's Rigidbody when it has one.
        public Transform transform
        {
            get
            {
                if (m_Collider == null)
                {
                    return null;
                }
                Rigidbody body = m_Collider.attachedRigidbody;
                return body != null ? body.transform : m_Collider.transform;
            }
        }
    }

    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        public Vector3 extents { get => m_Extents; set => m_Extents = value; }
        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;

        public bool Intersects(Bounds other)
        {
            Vector3 lo = min, hi = max, otherLo = other.min, otherHi = other.max;
            return lo.x <= otherHi.x && hi.x >= otherLo.x && lo.y <= otherHi.y && hi.y >= otherLo.y
                && lo.z <= otherHi.z && hi.z >= otherLo.z;
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
    }
}
