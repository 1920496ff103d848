// Stand-in for the Wwise Unity integration's AK.Wwise.Event (the Wwise SDK is not available here).
using System;
using UnityEngine;

namespace AK.Wwise
{
    [Serializable]
    public class Event : BaseType
    {
        public WwiseEventReference WwiseObjectReference;

        public override WwiseObjectReference ObjectReference
        {
            get => WwiseObjectReference;
            set => WwiseObjectReference = value as WwiseEventReference;
        }

        public override WwiseObjectType WwiseObjectType => WwiseObjectType.Event;

        // Returns the playing id, AK_INVALID_PLAYING_ID when nothing was posted.
        public uint Post(GameObject gameObject)
        {
            if (!IsValid())
            {
                return AkSoundEngine.AK_INVALID_PLAYING_ID;
            }
            var playingId = AkSoundEngine.PostEvent(Name, gameObject);
            Verify(playingId != AkSoundEngine.AK_INVALID_PLAYING_ID ? AKRESULT.AK_Success : AKRESULT.AK_Fail);
            return playingId;
        }

        public void Stop(GameObject gameObject)
        {
            if (IsValid())
            {
                Verify(AkSoundEngine.StopEvent(Name, gameObject));
            }
        }
    }
}
