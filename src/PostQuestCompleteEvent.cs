/*
 * Posts one Wwise event on this game object each time it's called.
 */
using UnityEngine;

public class PostQuestCompleteEvent : MonoBehaviour
{
    public AK.Wwise.Event Quest_Complete = new AK.Wwise.Event();

    public void Play_Quest_Complete()
    {
        Quest_Complete.Post(gameObject);
    }
}
