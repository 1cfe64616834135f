// Stand-in for UnityEngine.Coroutine: one running coroutine; yielding it waits until it finishes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Nested, Until }

		/// <summary>
		/// Unlike Unity, whose Coroutine holds only a native pointer, this one keeps its wait state
		/// here for Host to read.
		/// </summary>
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal string mName;
		internal bool mDone;
		internal Wait mWait;
		internal int mWaitFrame;
		internal float mResumeTime;
		internal Coroutine mNested;
		internal Func<bool> mUntil;
		internal readonly List<Coroutine> mWaiters = new List<Coroutine>();

		internal Coroutine() { }
	}
}
