/*
 * Starts its Wwise event on this object; the stop call ends it there.
 */
using UnityEngine;

public class PostTalkingEvent : MonoBehaviour
{
    public AK.Wwise.Event NPCTalk = new AK.Wwise.Event();

    public void Play_NPCTalk()
    {
        NPCTalk.Post(gameObject);
    }

    public void Stop_NPCTalk()
    {
        NPCTalk.Stop(gameObject);
    }
}
