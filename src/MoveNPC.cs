/*
 * The Yarn command move snaps this object to the target's position and rotation.
 */
using UnityEngine;
using Yarn.Unity;

public class MoveNPC : MonoBehaviour
{
    public Transform target;
    
    [YarnCommand("move")]
    public void moveNPC()
    {
        transform.SetPositionAndRotation(target.position, target.rotation);
    }
}
