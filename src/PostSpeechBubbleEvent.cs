/*
 * Posts one Wwise event on this game object per call.
 */
using UnityEngine;

public class PostSpeechBubbleEvent : MonoBehaviour
{
    public AK.Wwise.Event Speech_Bubble = new AK.Wwise.Event();

    public void Play_Speech_Bubble()
    {
        Speech_Bubble.Post(gameObject);
    }
}
