// Part of the stand-in of the Unity engine for headless runs: runs coroutines and Invoke calls on
// the simulated clock. Nested IEnumerators (iterators, AsyncOperation, WWW, asset-bundle
// operations) are stepped with MoveNext each frame until they end.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Scheduler
	{
		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string methodName;
			public double due;
			public float rate;
			public bool cancelled;
		}

		static List<Coroutine> s_Coroutines = new List<Coroutine>();
		static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

		internal static void Reset()
		{
			s_Coroutines = new List<Coroutine>();
			s_Invokes = new List<InvokeEntry>();
		}

		// ---- Coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine(owner, routine, methodName);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0)
				{
					co.m_Done = true;
					return;
				}
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.m_Done = true;
					return;
				}
				if (co.m_Done) return;
				if (!more)
				{
					co.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				co.m_WaitFrame = Time.frameCount;
				if (y is Coroutine)
				{
					co.m_Wait = Coroutine.WaitKind.Coroutine;
					co.m_WaitFor = (Coroutine)y;
					return;
				}
				if (y is WaitForSeconds)
				{
					co.m_Wait = Coroutine.WaitKind.Seconds;
					co.m_WaitUntil = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
					return;
				}
				if (y is WaitForEndOfFrame)
				{
					co.m_Wait = Coroutine.WaitKind.EndOfFrame;
					return;
				}
				if (y is IEnumerator)
				{
					co.m_Stack.Push((IEnumerator)y);
					continue;
				}
				co.m_Wait = Coroutine.WaitKind.NextFrame;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.m_Wait == Coroutine.WaitKind.EndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= co.m_WaitFrame) return false;
			switch (co.m_Wait)
			{
				case Coroutine.WaitKind.Seconds:
					return Time.s_Time >= co.m_WaitUntil - 1e-6;
				case Coroutine.WaitKind.Coroutine:
					return co.m_WaitFor.m_Done;
				default:
					return true;
			}
		}

		// Resumes the coroutines whose wait is over (endOfFrame: the WaitForEndOfFrame ones).
		internal static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed)
				{
					co.m_Done = true;
					continue;
				}
				if (Ready(co, endOfFrame)) Step(co);
			}
			s_Coroutines.RemoveAll(co => co.m_Done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_Coroutines)
				if (ReferenceEquals(co.m_Owner, owner) && match(co)) co.m_Done = true;
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float rate)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.methodName = methodName;
			e.due = Time.s_Time + delay;
			e.rate = rate;
			s_Invokes.Add(e);
		}

		internal static void CancelInvokes(MonoBehaviour owner, string methodName)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (ReferenceEquals(e.owner, owner) && (methodName == null || e.methodName == methodName)) e.cancelled = true;
		}

		internal static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.m_Destroyed)
				{
					e.cancelled = true;
					continue;
				}
				if (Time.s_Time < e.due - 1e-6) continue;
				if (e.rate > 0f) e.due += e.rate;
				else e.cancelled = true;
				// CallMessage also accepts a method with one parameter and passes it null in this
				// stub, whereas Unity's Invoke only calls a method that takes no parameters.
				if (!LifeCycle.CallMessage(e.owner, e.methodName, null))
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.methodName + " couldn't be called.");
			}
			s_Invokes.RemoveAll(e => e.cancelled);
		}
	}
}
