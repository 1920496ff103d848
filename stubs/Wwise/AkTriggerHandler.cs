// Stand-in for the Wwise Unity integration's AkTriggerHandler (the Wwise SDK is not available here).
// triggerList holds the short IDs (as int) of the trigger types that call HandleEvent: the names of
// AkTriggerBase types on this GameObject, or the pseudo-triggers "Awake", "Start" and "Destroy".
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public abstract class AkTriggerHandler : MonoBehaviour
{
    public static readonly int AWAKE_TRIGGER_ID = (int)AkUtilities.ShortIDGenerator.Compute("Awake");
    public static readonly int START_TRIGGER_ID = (int)AkUtilities.ShortIDGenerator.Compute("Start");
    public static readonly int DESTROY_TRIGGER_ID = (int)AkUtilities.ShortIDGenerator.Compute("Destroy");

    public List<int> triggerList = new List<int> { START_TRIGGER_ID };

    // The trigger components this handler is registered on, with the delegate it added.
    List<KeyValuePair<Component, Delegate>> registered;

    public abstract void HandleEvent(GameObject in_gameObject);

    protected virtual void Awake()
    {
        RegisterTriggers();
        if (triggerList.Contains(AWAKE_TRIGGER_ID))
        {
            HandleEvent(null);
        }
    }

    protected virtual void Start()
    {
        if (triggerList.Contains(START_TRIGGER_ID))
        {
            HandleEvent(null);
        }
    }

    protected virtual void OnDestroy()
    {
        if (triggerList.Contains(DESTROY_TRIGGER_ID))
        {
            HandleEvent(null);
        }
        UnregisterTriggers();
    }

    // AkTriggerBase lives in the game's assembly, so its triggerDelegate field is reached by reflection.
    void RegisterTriggers()
    {
        registered = new List<KeyValuePair<Component, Delegate>>();
        foreach (var component in GetComponents<Component>())
        {
            var type = component.GetType();
            if (!IsTrigger(type) || !triggerList.Contains((int)AkUtilities.ShortIDGenerator.Compute(type.Name)))
            {
                continue;
            }
            var field = TriggerDelegateField(type);
            var handler = Delegate.CreateDelegate(field.FieldType, this, GetType().GetMethod(nameof(HandleEvent)));
            field.SetValue(component, Delegate.Combine((Delegate)field.GetValue(component), handler));
            registered.Add(new KeyValuePair<Component, Delegate>(component, handler));
        }
    }

    void UnregisterTriggers()
    {
        if (registered == null)
        {
            return;
        }
        foreach (var pair in registered)
        {
            var field = TriggerDelegateField(pair.Key.GetType());
            field.SetValue(pair.Key, Delegate.Remove((Delegate)field.GetValue(pair.Key), pair.Value));
        }
        registered = null;
    }

    static bool IsTrigger(Type type)
    {
        for (var t = type.BaseType; t != null; t = t.BaseType)
        {
            if (t.Name == "AkTriggerBase")
            {
                return true;
            }
        }
        return false;
    }

    static FieldInfo TriggerDelegateField(Type type)
    {
        return type.GetField("triggerDelegate", BindingFlags.Public | BindingFlags.Instance);
    }
}
