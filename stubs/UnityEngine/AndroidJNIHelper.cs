// Stand-in for UnityEngine.AndroidJNIHelper: no Java VM here; method ids are null and arguments are left unconverted.
using System;

namespace UnityEngine
{
	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { return IntPtr.Zero; }
		public static jvalue[] CreateJNIArgArray(object[] args) { return new jvalue[args != null ? args.Length : 0]; }
	}
}
