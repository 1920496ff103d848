/*
 * Reads and writes a Wwise game parameter, either on one game object or globally. Every call first
 * checks IsValid, does nothing when it fails, and otherwise passes the engine result to Verify.
 * GetGlobalValue reuses GetValue with a null object.
 */
using System;
using UnityEngine;

namespace AK.Wwise
{
	[Serializable]
	public class RTPC : BaseType
	{
		public WwiseRtpcReference WwiseObjectReference;

		public override WwiseObjectReference ObjectReference
		{
			get { return WwiseObjectReference; }
			set { WwiseObjectReference = value as WwiseRtpcReference; }
		}

		public override WwiseObjectType WwiseObjectType => WwiseObjectType.GameParameter;


		public void SetValue(GameObject gameObject, float value)
		{
			if (IsValid())
			{
				var r = AkSoundEngine.SetRTPCValue(this.Id, value, gameObject);
				Verify(r);
			}
		}

		public float GetValue(GameObject gameObject)
		{
			// Stays 0 when the reference is invalid.
			float value = 0;
			if (IsValid())
			{
				// Passes 2 when a game object is given and 1 when it is null, as in
				// GetGlobalValue.
				var valueType = gameObject ? 2 : 1;
				var r = AkSoundEngine.GetRTPCValue(this.Id, gameObject, AkSoundEngine.AK_INVALID_PLAYING_ID, out value, ref valueType);
				Verify(r);
			}

			return value;
		}

		public void SetGlobalValue(float value)
		{
			if (IsValid())
			{
				var r = AkSoundEngine.SetRTPCValue(this.Id, value);
				Verify(r);
			}
		}

		public float GetGlobalValue()
		{
			return GetValue(null);
		}
	}
}
