/*
 * A serializable holder for a raw unsigned flag mask, zero by default.
 */
using System;
using UnityEngine;

namespace AK.Wwise
{
	[Serializable]
	public class CallbackFlags
	{
		public uint value = 0;
	}
}
