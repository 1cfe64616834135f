// Stand-in for UnityEngine.AndroidJavaObject: there is no Java VM here; calls are recorded in CallLog and answer default values,
// except UnityPlayer.currentActivity, which is the activity stand-in (UnityPlayerActivity).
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

		public virtual void Call(string methodName, params object[] args) { Record(methodName, args); }
		public virtual T Call<T>(string methodName, params object[] args) { Record(methodName, args); return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return default(T); }
		public T GetStatic<T>(string fieldName)
		{
			Record(fieldName, null);
			if (mClassName == UnityPlayerActivity.PlayerClassName && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)UnityPlayerActivity.Current;
			return default(T);
		}
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public IntPtr GetRawClass() { return IntPtr.Zero; }
		public void Dispose() { }
	}
}
