// Stand-in for UnityEngine.jvalue: one JNI call argument.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	/// <summary>
	/// Lacks Unity's b, c and s fields.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct jvalue
	{
		[FieldOffset(0)] public bool z;
		[FieldOffset(0)] public int i;
		[FieldOffset(0)] public long j;
		[FieldOffset(0)] public float f;
		[FieldOffset(0)] public double d;
		[FieldOffset(0)] public IntPtr l;
	}
}
