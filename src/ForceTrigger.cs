/*
 * Pushes each rigidbody staying in the trigger along this object's forward axis every physics
 * step.
 */
using UnityEngine;

public class ForceTrigger : MonoBehaviour
{
    public float force;

    void OnTriggerStay(Collider other)
    {
        other.attachedRigidbody.AddForce(transform.forward * force);
    }
}
