#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using AK.Wwise;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class AkTerminator : MonoBehaviour 
{
}

public abstract class AkTriggerBase : MonoBehaviour
{
	public delegate void Trigger(GameObject in_gameObject);		// Trigger delegate type.

	/// Indicates trigger-specific function needs to be called.
	public Trigger triggerDelegate;

	/// Utility for registering all of the triggers to associated types.
	public static Dictionary<uint, string> GetAllDerivedTypes()
	{
		Dictionary<uint, string> result = new Dictionary<uint, string>();

		// Add component types.
		var type = typeof(AkTriggerBase);
		var assembly = type.Assembly;
		var types = assembly.GetTypes();
		for (int i = 0; i < types.Length; i++)
		{
			if (types[i].IsClass && (types[i].IsSubclassOf(type) || (type.IsAssignableFrom(types[i]) && type != types[i])))
			{
				string typeName = types[i].Name;
				result.Add(AkUtilities.ShortIDGenerator.Compute(typeName), typeName);
			}
		}

		// Add any extra trigger types here.
		result.Add(AkUtilities.ShortIDGenerator.Compute("Awake"), "Awake");
		result.Add(AkUtilities.ShortIDGenerator.Compute("Start"), "Start");
		result.Add(AkUtilities.ShortIDGenerator.Compute("Destroy"), "Destroy");

		return result;
	}
};

public class AkTriggerCollisionEnter : AkTriggerBase
{
	/// Specific GameObject that should trigger this; if empty, any object will trigger it.
	public GameObject triggerObject;

	private void OnCollisionEnter(Collision in_other)
	{
		if (triggerDelegate != null)
		{
			if (triggerObject == null || triggerObject == in_other.gameObject)
				triggerDelegate(in_other.gameObject);
		}
	}

	private void OnTriggerEnter(Collider in_other)
	{
		if (triggerDelegate != null)
		{
			if (triggerObject == null || triggerObject == in_other.gameObject)
				triggerDelegate(in_other.gameObject);
		}
	}
}

public class AkTriggerCollisionExit : AkTriggerBase
{
	/// Specific GameObject that should trigger this; if empty, any object will trigger it.
	public GameObject triggerObject;

	private void OnCollisionExit(Collision in_other)
	{
		if (triggerDelegate != null)
		{
			if (triggerObject == null || triggerObject == in_other.gameObject)
				triggerDelegate(in_other.gameObject);
		}
	}
}

public class AkTriggerDisable : AkTriggerBase
{
	private void OnDisable()
	{
		if (triggerDelegate != null)
			triggerDelegate(null);
	}
}

public class AkTriggerEnable : AkTriggerBase
{
	private void OnEnable()
	{
		if (triggerDelegate != null)
			triggerDelegate(null);
	}
}

public class AkTriggerEnter : AkTriggerBase
{
	/// Specific GameObject that should trigger this; if empty, any object will trigger it.
	public GameObject triggerObject;

	private void OnTriggerEnter(Collider in_other)
	{
		if (triggerDelegate != null)
		{
			if (triggerObject == null || triggerObject == in_other.gameObject)
				triggerDelegate(in_other.gameObject);
		}
	}
}

public class AkTriggerExit : AkTriggerBase
{
	/// Specific GameObject that should trigger this; if empty, any object will trigger it.
	public GameObject triggerObject;

	private void OnTriggerExit(Collider in_other)
	{
		if (triggerDelegate != null)
		{
			if (triggerObject == null || triggerObject == in_other.gameObject)
				triggerDelegate(in_other.gameObject);
		}
	}
}

[ExecuteInEditMode]
public abstract class AkDragDropTriggerHandler : AkTriggerHandler
{
	protected abstract AK.Wwise.BaseType WwiseType { get; }

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}

public class AkTriggerMouseDown : AkTriggerBase
{
	private void OnMouseDown()
	{
		if (triggerDelegate != null)
			triggerDelegate(null);
	}
}

public class AkTriggerMouseEnter : AkTriggerBase
{
	private void OnMouseEnter()
	{
		if (triggerDelegate != null)
			triggerDelegate(null);
	}
}

public class AkTriggerMouseExit : AkTriggerBase
{
	private void OnMouseExit()
	{
		if (triggerDelegate != null)
			triggerDelegate(null);
	}
}

public class AkTriggerMouseUp : AkTriggerBase
{
	private void OnMouseUp()
	{
		if (triggerDelegate != null)
			triggerDelegate(null);
	}
}
