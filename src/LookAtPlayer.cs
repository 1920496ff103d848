/*
 * Every frame, turns this object to face the skater, or the main camera when Cam is set. When the
 * component is disabled, it restores the rotation captured in Start.
 */
using UnityEngine;

public class LookAtPlayer : MonoBehaviour
{
    private Transform target;
    private Quaternion originalRotation;
    public bool Cam = false;
    
    public void Start()
    {
        if (Cam)
        {
            target = GameObject.Find("Main Camera").transform;
        } else {
            target = GameObject.Find("Skater").transform;
        }
        originalRotation = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        if (target != null)
        {
            transform.LookAt(target);
        }
    }

    void OnDisable()
    {
        transform.rotation = originalRotation;
    }
}
