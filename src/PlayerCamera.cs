/*
 * Each LateUpdate eases a flat heading toward the board's forward and, unless a Cinemachine
 * virtual camera is live, puts the camera distance behind and height above the skater's camera
 * target, looking at that target raised by lookHeight. Recenter snaps the heading without easing.
 * Needs a PlayerController on the same object.
 */
using Cinemachine;
using UnityEngine;

/// <summary>
/// Keeps the main camera behind the skater's camera target, swinging round smoothly as the board
/// turns.
/// </summary>
public class PlayerCamera : MonoBehaviour
{
    public Camera camera;
    public float distance = 6;
    public float height = 2.5f;
    public float lookHeight = 1;
    [Tooltip("Share of the angle to the board's heading closed per second")]
    public float turnRate = 0.99f;
    public bool frozen;

    public bool isBlending => brain != null && brain.IsBlending;

    PlayerController player;
    CinemachineBrain brain;
    Vector3 heading = Vector3.forward;

    void Awake()
    {
        player = GetComponent<PlayerController>();
        brain = camera.GetComponent<CinemachineBrain>();
    }

    void Start()
    {
        Recenter();
    }

    void LateUpdate()
    {
        if (frozen)
        {
            return;
        }

        float angle = Vector3.SignedAngle(heading, BoardHeading(), Vector3.up);
        // Same easing as MagicMath.Approach, applied to the angle: with turnRate 0.99 and a 90°
        // gap, one full second turns about 89.1°.
        heading = Quaternion.AngleAxis(angle * (1 - Mathf.Pow(1 - turnRate, Time.deltaTime)), Vector3.up) * heading;

        // A live virtual camera (talk, dab, race start) drives the camera through the brain.
        if (brain == null || brain.ActiveVirtualCamera == null)
        {
            Place();
        }
    }

    public void Recenter()
    {
        heading = BoardHeading();
        Place();
    }

    public Ray GetRay()
    {
        return new Ray(camera.transform.position, camera.transform.forward);
    }

    Vector3 BoardHeading()
    {
        Vector3 forward = player.board.forward;
        forward.y = 0;
        // A board pointing nearly straight up or down has no usable flat forward, so the last
        // heading is kept.
        return forward.sqrMagnitude > 1e-4f ? forward.normalized : heading;
    }

    void Place()
    {
        Vector3 target = player.skater.cameraTarget.position;
        camera.transform.position = target - heading * distance + Vector3.up * height;
        camera.transform.LookAt(target + Vector3.up * lookHeight);
    }
}
