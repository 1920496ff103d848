using UnityEngine;

/// <summary>
/// Casts down from the board along its own down each physics step. hitInfo keeps the last surface
/// hit; hit says whether this step's cast found one.
/// </summary>
public class Raycaster : MonoBehaviour
{
    public float maxDistance = 5;
    public int layerMask = Physics.DefaultRaycastLayers;

    public bool hit;
    public RaycastHit hitInfo;

    void FixedUpdate()
    {
        hit = Physics.Raycast(transform.position, -transform.up, out RaycastHit info, maxDistance, layerMask);
        if (hit)
        {
            hitInfo = info;
        }
    }
}
