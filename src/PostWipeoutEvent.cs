/*
 * Posts the Player_Wipeout Wwise event from this game object whenever Play_Player_Wipeout is
 * called.
 */
using UnityEngine;

public class PostWipeoutEvent : MonoBehaviour
{
    public AK.Wwise.Event Player_Wipeout = new AK.Wwise.Event();

    public void Play_Player_Wipeout()
    {
        Player_Wipeout.Post(gameObject);
    }
}
