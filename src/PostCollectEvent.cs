/*
 * Posts one Wwise event on this game object when called.
 */
using UnityEngine;

public class PostCollectEvent : MonoBehaviour
{
    public AK.Wwise.Event Collect = new AK.Wwise.Event();

    public void Play_Collect()
    {
        Collect.Post(gameObject);
    }
}
