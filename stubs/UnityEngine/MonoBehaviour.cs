// Stand-in for UnityEngine.MonoBehaviour: coroutines, Invoke and print; the messages are called by Host.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Coroutines and invokes are stored and run by Host; this class only starts them and finds or
	/// removes them by owner and name.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken;
		internal bool mStarted;

		public bool useGUILayout { get; set; } = true;

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Host.FindMessage(GetType(), methodName, value);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return result is IEnumerator e ? Host.StartCoroutine(this, e, methodName) : null;
		}

		public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.mName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c.mRoutine == routine); }
		public void StopCoroutine(Coroutine routine) { Host.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }
		#endregion

		#region Invoke
		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Host.sInvokes.RemoveAll(i => i.Owner == this); }
		public void CancelInvoke(string methodName) { Host.sInvokes.RemoveAll(i => i.Owner == this && i.Method == methodName); }
		public bool IsInvoking() { return Host.sInvokes.Exists(i => i.Owner == this); }
		public bool IsInvoking(string methodName) { return Host.sInvokes.Exists(i => i.Owner == this && i.Method == methodName); }
		#endregion

		public static void print(object message) { Debug.Log(message); }
	}
}
