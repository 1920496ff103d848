/*
 * Names one state inside a state group. SetValue asks the engine to switch that group to this
 * state, and does nothing when the reference is invalid.
 */
using System;
using UnityEngine;

namespace AK.Wwise
{
	[Serializable]
	public class State : BaseGroupType
	{
		public WwiseStateReference WwiseObjectReference;

		public override WwiseObjectReference ObjectReference
		{
			get => WwiseObjectReference;
			set => WwiseObjectReference = value as WwiseStateReference;
		}

		public override WwiseObjectType WwiseObjectType => WwiseObjectType.State;
		public override WwiseObjectType WwiseObjectGroupType => WwiseObjectType.StateGroup;

		public void SetValue()
		{
			if (IsValid())
			{
				var r = AkSoundEngine.SetState(GroupId, Id);
				Verify(r);
			}
		}
	}
}
