// Stand-in for UnityEngine.SerializeField: marks a private field as inspector data, unused at run time.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
