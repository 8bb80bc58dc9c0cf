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

		public bool useGUILayout = true;

		public static void print(object message)
		{
			Debug.Log(message);
		}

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
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = LifeCycle.FindMethod(GetType(), methodName, value == null ? -1 : 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : new object[0];
			IEnumerator routine = LifeCycle.Invoke(this, m, args) as IEnumerator;
			return StartCoroutine(routine, methodName);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		public void StopCoroutine(string methodName)
		{
			Scheduler.StopCoroutines(this, co => co.m_MethodName == methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Scheduler.StopCoroutines(this, co => ReferenceEquals(co.m_Routine, routine));
		}

		public void StopCoroutine(Coroutine routine)
		{
			Scheduler.StopCoroutines(this, co => ReferenceEquals(co, routine));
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

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Scheduler.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Scheduler.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Scheduler.CancelInvokes(this, methodName);
		}

		public bool IsInvoking()
		{
			return Scheduler.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return Scheduler.IsInvoking(this, methodName);
		}
	}
}
