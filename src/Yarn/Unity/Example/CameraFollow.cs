/*
 * Eases the camera toward a target along x only, once per frame. It keeps the camera's own y and z
 * and clamps x to a fixed range.
 */
namespace Yarn.Unity.Example
{
    using UnityEngine;

    public class CameraFollow : MonoBehaviour
    {
        /// where to clamp
        public float minPosition = -5.3f;
        public float maxPosition = 5.3f;
        public Transform target;
        public float moveSpeed = 1f;

        void Update()
        {
            if (target == null) return;

            // Moves a frame-time-scaled fraction of the remaining distance; Lerp caps that
            // fraction at the full distance.
            var destination = Vector3.Lerp(transform.position, target.position, moveSpeed * Time.deltaTime);
            destination.x = Mathf.Clamp(destination.x, minPosition, maxPosition);
            destination.y = transform.position.y;
            destination.z = transform.position.z;
            transform.position = destination;
        }
    }
}
