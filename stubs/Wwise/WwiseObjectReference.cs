// Stand-in for the Wwise Unity integration's object references (the Wwise SDK is not available here).
// A reference names a Wwise object; its Id is the short ID of that name.
using UnityEngine;

public enum WwiseObjectType
{
    None,
    AcousticTexture,
    AuxBus,
    Event,
    GameParameter,
    State,
    StateGroup
}

public abstract class WwiseObjectReference : ScriptableObject
{
    public string ObjectName;

    public uint Id => AkUtilities.ShortIDGenerator.Compute(ObjectName ?? string.Empty);

    // For code that builds a scene: a reference of type T to the object of that name (and group).
    public static T Create<T>(string objectName, string groupObjectName = null) where T : WwiseObjectReference
    {
        var reference = CreateInstance<T>();
        reference.name = objectName;
        reference.ObjectName = objectName;
        if (reference is WwiseGroupValueObjectReference groupValue)
        {
            groupValue.GroupObjectName = groupObjectName;
        }
        return reference;
    }
}

// A value inside a group, such as a state of a state group.
public abstract class WwiseGroupValueObjectReference : WwiseObjectReference
{
    public string GroupObjectName;

    public uint GroupId => AkUtilities.ShortIDGenerator.Compute(GroupObjectName ?? string.Empty);
}

public class WwiseEventReference : WwiseObjectReference
{
}

public class WwiseRtpcReference : WwiseObjectReference
{
}

public class WwiseAcousticTextureReference : WwiseObjectReference
{
}

public class WwiseAuxBusReference : WwiseObjectReference
{
}

public class WwiseStateReference : WwiseGroupValueObjectReference
{
}
