/*
 * Posts one Wwise event on this game object per call.
 */
using UnityEngine;

public class PostGrindHitEvent : MonoBehaviour
{
    public AK.Wwise.Event Player_GrindHit = new AK.Wwise.Event();

    public void Play_Player_GrindHit()
    {
        Player_GrindHit.Post(gameObject);
    }
}
