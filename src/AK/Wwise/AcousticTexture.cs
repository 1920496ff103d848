/*
 * Wraps a serialized acoustic texture reference; assigning ObjectReference a reference of any
 * other type stores null.
 */
using System;
using UnityEngine;

namespace AK.Wwise
{
	[Serializable]
	public class AcousticTexture : BaseType
	{
		public WwiseAcousticTextureReference WwiseObjectReference;

		public override WwiseObjectReference ObjectReference
		{
			get => WwiseObjectReference;
			set => WwiseObjectReference = value as WwiseAcousticTextureReference;
		}

		public override WwiseObjectType WwiseObjectType => WwiseObjectType.AcousticTexture;
	}
}
