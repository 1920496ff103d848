// Stand-in for the Wwise sound engine's AkSoundEngine (the Wwise SDK and its audio device are not available here).
// It plays nothing: it keeps what it is told (RTPC values, states, the events playing on each game object)
// so that a run can read them back.
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT
{
    AK_Success = 1,
    AK_Fail = 2
}

public static class AkSoundEngine
{
    public const uint AK_INVALID_UNIQUE_ID = 0;
    public const uint AK_INVALID_PLAYING_ID = 0;

    // GetRTPCValue query types.
    const int RTPCValue_Default = 0;
    const int RTPCValue_Global = 1;
    const int RTPCValue_GameObject = 2;

    class Playing
    {
        public uint playingId;
        public uint eventId;
        public string eventName;
        public GameObject gameObject;
    }

    static readonly Dictionary<uint, float> globalRtpcs = new Dictionary<uint, float>();
    static readonly Dictionary<GameObject, Dictionary<uint, float>> objectRtpcs =
        new Dictionary<GameObject, Dictionary<uint, float>>(ReferenceEqualityComparer.Instance);
    static readonly Dictionary<uint, uint> states = new Dictionary<uint, uint>();
    static readonly List<Playing> playing = new List<Playing>();
    static uint lastPlayingId;

    // A null game object sets the global value.
    public static AKRESULT SetRTPCValue(uint in_rtpcID, float in_value, GameObject in_gameObjectID = null)
    {
        if (in_gameObjectID is null)
        {
            globalRtpcs[in_rtpcID] = in_value;
            return AKRESULT.AK_Success;
        }
        if (in_gameObjectID == null)
        {
            return AKRESULT.AK_Fail;
        }
        if (!objectRtpcs.TryGetValue(in_gameObjectID, out var values))
        {
            ForgetDestroyedObjects();
            objectRtpcs[in_gameObjectID] = values = new Dictionary<uint, float>();
        }
        values[in_rtpcID] = in_value;
        return AKRESULT.AK_Success;
    }

    // io_rValueType asks for the global value (1) or the game object's (2) and returns the kind of
    // value found: a game object without its own value gets the global one, and with neither set
    // the value is 0 of type Default (0).
    public static AKRESULT GetRTPCValue(uint in_rtpcID, GameObject in_gameObjectID, uint in_playingID, out float out_rValue, ref int io_rValueType)
    {
        out_rValue = 0;
        if (io_rValueType == RTPCValue_GameObject)
        {
            if (in_gameObjectID == null)
            {
                return AKRESULT.AK_Fail;
            }
            if (objectRtpcs.TryGetValue(in_gameObjectID, out var values) && values.TryGetValue(in_rtpcID, out out_rValue))
            {
                return AKRESULT.AK_Success;
            }
        }
        io_rValueType = globalRtpcs.TryGetValue(in_rtpcID, out out_rValue) ? RTPCValue_Global : RTPCValue_Default;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetState(uint in_stateGroup, uint in_state)
    {
        states[in_stateGroup] = in_state;
        return AKRESULT.AK_Success;
    }

    // Fails while the group has never been set.
    public static AKRESULT GetState(uint in_stateGroup, out uint out_rState)
    {
        return states.TryGetValue(in_stateGroup, out out_rState) ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
    }

    // Returns the new playing id, AK_INVALID_PLAYING_ID without a live game object.
    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        if (in_gameObjectID == null)
        {
            return AK_INVALID_PLAYING_ID;
        }
        ForgetDestroyedObjects();
        var entry = new Playing
        {
            playingId = ++lastPlayingId,
            eventId = AkUtilities.ShortIDGenerator.Compute(in_pszEventName),
            eventName = in_pszEventName,
            gameObject = in_gameObjectID
        };
        playing.Add(entry);
        Debug.Log("Wwise: post " + in_pszEventName + " on " + in_gameObjectID.name);
        return entry.playingId;
    }

    // Stops every instance of the event playing on the game object.
    public static AKRESULT StopEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        if (in_gameObjectID == null)
        {
            return AKRESULT.AK_Fail;
        }
        var eventId = AkUtilities.ShortIDGenerator.Compute(in_pszEventName);
        if (playing.RemoveAll(p => p.eventId == eventId && ReferenceEquals(p.gameObject, in_gameObjectID)) > 0)
        {
            Debug.Log("Wwise: stop " + in_pszEventName + " on " + in_gameObjectID.name);
        }
        return AKRESULT.AK_Success;
    }

    // The names of the events playing on the game object, oldest first.
    public static List<string> GetPlayingEvents(GameObject gameObject)
    {
        ForgetDestroyedObjects();
        return playing.FindAll(p => ReferenceEquals(p.gameObject, gameObject)).ConvertAll(p => p.eventName);
    }

    // A destroyed game object is unregistered: its sounds stop and its values go.
    static void ForgetDestroyedObjects()
    {
        playing.RemoveAll(p => p.gameObject == null);
        foreach (var gameObject in new List<GameObject>(objectRtpcs.Keys))
        {
            if (gameObject == null)
            {
                objectRtpcs.Remove(gameObject);
            }
        }
    }
}
