/*
 * Posts its Wwise event on this object; the stop call ends it on the same object.
 */
using UnityEngine;

public class PostBreakingEvent : MonoBehaviour
{
    public AK.Wwise.Event Player_Breaking = new AK.Wwise.Event();

    public void Play_Player_Breaking()
    {
        Player_Breaking.Post(gameObject);
    }

    public void Stop_Player_Breaking()
    {
        Player_Breaking.Stop(gameObject);
    }
}
