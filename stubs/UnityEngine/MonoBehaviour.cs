// Stand-in of the Unity engine for headless runs: UnityEngine.MonoBehaviour, the base of scripts.
// Its magic methods (Awake, Start, Update, ...) are called by LifeCycle through reflection;
// coroutines and Invoke are run by the Scheduler on the simulated clock.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_EnabledState;
		internal bool m_Started;
		internal bool m_StartQueued;

		// ---- Coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (m_Destroyed || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Scheduler.StartCoroutine(this, routine, methodName);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = LifeCycle.FindMethod(GetType(), methodName, 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = LifeCycle.Invoke(this, m, new object[0]) as IEnumerator;
			return StartCoroutine(routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Scheduler.StopCoroutines(this, co => co.m_MethodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Scheduler.StopCoroutines(this, co => true);
		}

		// ---- Invoke ----

		public void Invoke(string methodName, float time)
		{
			Scheduler.AddInvoke(this, methodName, time, -1f);
		}

		public void CancelInvoke()
		{
			Scheduler.CancelInvokes(this, null);
		}
	}
}
