/*
 * Holds a serialized aux bus reference; setting ObjectReference with a reference of another type
 * leaves the field null.
 */
using System;
using UnityEngine;

namespace AK.Wwise
{
	[Serializable]
	public class AuxBus : BaseType
	{
		public WwiseAuxBusReference WwiseObjectReference;

		public override WwiseObjectReference ObjectReference
		{
			get => WwiseObjectReference;
			set => WwiseObjectReference = value as WwiseAuxBusReference;
		}

		public override WwiseObjectType WwiseObjectType => WwiseObjectType.AuxBus;
	}
}
