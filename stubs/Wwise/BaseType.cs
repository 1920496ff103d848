// Stand-in for the Wwise Unity integration's AK.Wwise.BaseType and BaseGroupType (the Wwise SDK is not available here).
using System;
using UnityEngine;

namespace AK.Wwise
{
    [Serializable]
    public abstract class BaseType
    {
        public abstract WwiseObjectReference ObjectReference { get; set; }

        public abstract WwiseObjectType WwiseObjectType { get; }

        public string Name => IsValid() ? ObjectReference.ObjectName : string.Empty;

        public uint Id => IsValid() ? ObjectReference.Id : AkSoundEngine.AK_INVALID_UNIQUE_ID;

        public virtual bool IsValid()
        {
            return ObjectReference != null;
        }

        public bool Verify(AKRESULT result)
        {
            if (result != AKRESULT.AK_Success)
            {
                Debug.LogWarning("Wwise: " + WwiseObjectType + " " + Name + " failed with " + result);
                return false;
            }
            return true;
        }
    }

    [Serializable]
    public abstract class BaseGroupType : BaseType
    {
        public abstract WwiseObjectType WwiseObjectGroupType { get; }

        public uint GroupId => ObjectReference is WwiseGroupValueObjectReference groupValue && groupValue != null
            ? groupValue.GroupId
            : AkSoundEngine.AK_INVALID_UNIQUE_ID;
    }
}
