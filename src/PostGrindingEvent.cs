/*
 * Starts its Wwise event on this object; the stop call ends playback on the same object.
 */
using UnityEngine;

public class PostGrindingEvent : MonoBehaviour
{
    public AK.Wwise.Event Player_Grinding = new AK.Wwise.Event();

    public void Play_Player_Grinding()
    {
        Player_Grinding.Post(gameObject);
    }

    public void Stop_Player_Grinding()
    {
        Player_Grinding.Stop(gameObject);
    }
}
