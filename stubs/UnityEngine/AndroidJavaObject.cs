// Stand-in for UnityEngine.AndroidJavaObject: there is no Java VM here; calls are recorded in CallLog and answer default values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Every construction and call, as "ClassName.method(arg, ...)".</summary>
		public static readonly List<string> CallLog = new List<string>();

		protected readonly string mClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			mClassName = className;
			Record("<init>", args);
		}

		protected void Record(string method, object[] args)
		{
			CallLog.Add(mClassName + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ")");
		}

		public void Call(string methodName, params object[] args) { Record(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return default(T); }
		public T GetStatic<T>(string fieldName) { Record(fieldName, null); return default(T); }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public IntPtr GetRawClass() { return IntPtr.Zero; }
		public void Dispose() { }
	}
}
