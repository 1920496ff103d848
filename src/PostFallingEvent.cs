/*
 * Posts its Wwise event on this object, and stops it on the same object.
 */
using UnityEngine;

public class PostFallingEvent : MonoBehaviour
{
    public AK.Wwise.Event Player_Falling = new AK.Wwise.Event();

    public void Play_Player_Falling()
    {
        Player_Falling.Post(gameObject);
    }

    public void Stop_Player_Falling()
    {
        Player_Falling.Stop(gameObject);
    }
}
