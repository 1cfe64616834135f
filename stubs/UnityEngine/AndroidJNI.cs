// Stand-in for UnityEngine.AndroidJNI: no Java VM here, so calls answer a null reference.
using System;

namespace UnityEngine
{
	public static class AndroidJNI
	{
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
	}
}
