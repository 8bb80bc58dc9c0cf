// Stand-in of the Unity engine for headless runs: UnityEngine.Coroutine, a running coroutine. It
// keeps the stack of nested IEnumerators and what it waits for; the Scheduler resumes it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class Coroutine : YieldInstruction
	{
		internal enum WaitKind { NextFrame, Seconds, EndOfFrame, Coroutine }

		internal readonly MonoBehaviour m_Owner;
		internal readonly string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal WaitKind m_Wait;
		internal int m_WaitFrame;
		internal double m_WaitUntil;
		internal Coroutine m_WaitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_MethodName = methodName;
			m_Stack.Push(routine);
		}
	}
}
