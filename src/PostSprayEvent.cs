/*
 * Posts one Wwise event on this game object per call.
 */
using UnityEngine;

public class PostSprayEvent : MonoBehaviour
{
    public AK.Wwise.Event Player_Paint = new AK.Wwise.Event();

    public void Play_Player_Paint()
    {
        Player_Paint.Post(gameObject);
    }
}
