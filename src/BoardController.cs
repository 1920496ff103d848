using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board's body: ground and contact checks for the riding states, and turning.
/// </summary>
public class BoardController : MonoBehaviour
{
    [Tooltip("The board is on the ground while its raycast hits within this distance")]
    public float groundDistance = 0.6f;
    [Tooltip("Touching the ground with the board's up further than this from the surface normal wipes out")]
    public float maxLandingAngle = 60;

    public Rigidbody body { get; private set; }

    public Vector3 position => body.position;
    public Vector3 velocity => body.velocity;
    public Vector3 angularVelocity => body.angularVelocity;
    public Quaternion rotation => body.rotation;
    public Vector3 forward => transform.forward;

    public bool onGround => raycaster.hit && raycaster.hitInfo.distance <= groundDistance;

    public bool hasContact
    {
        get
        {
            touching.RemoveWhere(c => c == null || !c.enabled);
            return touching.Count > 0;
        }
    }

    public bool shouldWipeOut { get; private set; }

    Raycaster raycaster;
    float startDrag;
    float startAngularDrag;
    readonly HashSet<Collider> touching = new HashSet<Collider>();

    void Awake()
    {
        body = GetComponent<Rigidbody>();
        raycaster = GetComponent<Raycaster>();
        startDrag = body.drag;
        startAngularDrag = body.angularDrag;
    }

    public void ResetDrag()
    {
        body.drag = startDrag;
        body.angularDrag = startAngularDrag;
    }

    /// <summary>
    /// Turns about the board's up at amount degrees per second; while an end scene runs, its circle
    /// steers instead. On the ground the velocity turns with the board, as wheels would carry it.
    /// </summary>
    public void Turn(float amount, EndScene endScene)
    {
        Quaternion turn;
        if (endScene != null)
        {
            // TurnTowardsCircle gives axis * degrees for this step.
            Vector3 axisAngle = endScene.circle.TurnTowardsCircle(this);
            float angle = axisAngle.magnitude;
            if (angle < 1e-4f)
            {
                return;
            }
            turn = Quaternion.AngleAxis(angle, axisAngle / angle);
        }
        else
        {
            if (amount == 0)
            {
                return;
            }
            turn = Quaternion.AngleAxis(amount * Time.fixedDeltaTime, transform.up);
        }

        body.rotation = turn * body.rotation;
        if (onGround)
        {
            body.velocity = turn * body.velocity;
        }
    }

    void OnCollisionEnter(Collision collision) => Touch(collision);

    void OnCollisionStay(Collision collision) => Touch(collision);

    void OnCollisionExit(Collision collision)
    {
        touching.Remove(collision.collider);
        if (!hasContact)
        {
            shouldWipeOut = false;
        }
    }

    void Touch(Collision collision)
    {
        touching.Add(collision.collider);

        // Only ground-like surfaces count as a landing, so riding into a wall does not wipe out.
        bool landed = false, bad = false;
        for (int i = 0; i < collision.contactCount; i++)
        {
            Vector3 normal = collision.GetContact(i).normal;
            if (normal.y > 0.5f)
            {
                landed = true;
                bad |= Vector3.Angle(transform.up, normal) > maxLandingAngle;
            }
        }

        if (landed)
        {
            shouldWipeOut = bad;
        }
    }
}
