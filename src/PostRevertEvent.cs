/*
 * Posts its single Wwise event on this game object when called.
 */
using UnityEngine;

public class PostRevertEvent : MonoBehaviour
{
    public AK.Wwise.Event Player_Revert = new AK.Wwise.Event();

    public void Play_Player_Revert()
    {
        Player_Revert.Post(gameObject);
    }
}
