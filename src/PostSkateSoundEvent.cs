/*
 * Plays its Wwise event on this object, and stops it on that same object.
 */
using UnityEngine;

public class PostSkateSoundEvent : MonoBehaviour
{
    public AK.Wwise.Event SkateSound = new AK.Wwise.Event();

    public void Play_SkateSound()
    {
        SkateSound.Post(gameObject);
    }

    public void Stop_SkateSound()
    {
        SkateSound.Stop(gameObject);
    }
}
