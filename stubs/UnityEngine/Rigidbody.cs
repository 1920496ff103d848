// Stand-in for UnityEngine's Rigidbody and ForceMode (Unity's engine is not available here).
// Forces and moves wait for the next Physics.Simulate step, as in Unity.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        // PhysX's default limit on angular speed (rad/s).
        const float MaxAngularVelocity = 7f;

        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;

        Vector3 pendingAcceleration;
        Vector3 pendingVelocityChange;
        bool hasMovePosition;
        bool hasMoveRotation;
        Vector3 movePosition;
        Quaternion moveRotation;

        /// <summary>
        /// In Unity, setting Rigidbody.position moves the body and reaches the transform only after
        /// the next physics step. Here this property and rotation write the transform at once.
        /// </summary>
        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocityChange += force / mass; break;
                default: pendingVelocityChange += force; break;
            }
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) =>
            AddForce(transform.rotation * new Vector3(x, y, z), mode);

        public void MovePosition(Vector3 position)
        {
            movePosition = position;
            hasMovePosition = true;
        }

        public void MoveRotation(Quaternion rot)
        {
            moveRotation = rot;
            hasMoveRotation = true;
        }

        // One step from the pose the body had when the step began (a dynamic child body keeps its own
        // world motion whatever its parent does); returns how far its velocity carried it.
        internal Vector3 Integrate(Vector3 startPosition, Quaternion startRotation, float dt)
        {
            if (hasMovePosition)
            {
                startPosition = movePosition;
            }
            if (hasMoveRotation)
            {
                startRotation = moveRotation;
            }
            if (isKinematic)
            {
                if (hasMovePosition)
                {
                    transform.position = startPosition;
                }
                if (hasMoveRotation)
                {
                    transform.rotation = startRotation;
                }
                hasMovePosition = hasMoveRotation = false;
                pendingAcceleration = pendingVelocityChange = Vector3.zero;
                return Vector3.zero;
            }
            hasMovePosition = hasMoveRotation = false;

            // Bodies never sleep here, so gravity and drag act on every step. Unity puts slow
            // bodies to sleep and stops simulating them until they are woken.
            if (useGravity)
            {
                velocity += Physics.gravity * dt;
            }
            velocity += pendingAcceleration * dt + pendingVelocityChange;
            pendingAcceleration = pendingVelocityChange = Vector3.zero;
            velocity *= 1f / (1f + drag * dt);
            angularVelocity *= 1f / (1f + angularDrag * dt);
            if (angularVelocity.magnitude > MaxAngularVelocity)
            {
                angularVelocity = angularVelocity.normalized * MaxAngularVelocity;
            }

            Vector3 delta = velocity * dt;
            transform.position = startPosition + delta;
            float speed = angularVelocity.magnitude;
            transform.rotation = speed > 0f
                ? (Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed) * startRotation).normalized
                : startRotation;
            return delta;
        }
    }
}
