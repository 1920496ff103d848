/*
 * Holds two independent Wwise events, each posted on this game object by its own method, with no
 * stop.
 */
using UnityEngine;

public class PostTrickEvent : MonoBehaviour
{
    public AK.Wwise.Event Player_Combo = new AK.Wwise.Event();
    public AK.Wwise.Event Player_Heli = new AK.Wwise.Event();

    public void Play_Player_Combo()
    {
        Player_Combo.Post(gameObject);
    }

    public void Play_Player_Heli()
    {
        Player_Heli.Post(gameObject);
    }
}
