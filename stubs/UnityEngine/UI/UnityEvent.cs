// Stand-in of the Unity engine for headless runs: UnityEngine.Events (UnityEvent, UnityAction).
// Listeners added with AddListener are runtime listeners. AddPersistentListener stands in for the
// listeners Unity's inspector stores in a scene: RemoveListener/RemoveAllListeners leave them alone,
// they are called first, and Instantiate keeps them (runtime listeners are not copied to a clone).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public abstract partial class UnityEventBase
	{
		List<Delegate> persistent = new List<Delegate>();
		List<Delegate> runtime = new List<Delegate>();

		protected void AddCall(Delegate d) { runtime.Add(d); }
		protected void AddPersistentCall(Delegate d) { persistent.Add(d); }
		protected void RemoveCall(Delegate d) { runtime.Remove(d); }

		public void RemoveAllListeners() { runtime.Clear(); }

		// The calls as they stand when Invoke starts: changes made by a listener apply to the next Invoke.
		protected List<Delegate> Calls()
		{
			List<Delegate> all = new List<Delegate>(persistent);
			all.AddRange(runtime);
			return all;
		}

		// A copy holding the persistent listeners only, the way Instantiate serializes an event.
		public UnityEventBase CloneForInstantiate()
		{
			UnityEventBase copy = (UnityEventBase)MemberwiseClone();
			copy.persistent = new List<Delegate>(persistent);
			copy.runtime = new List<Delegate>();
			return copy;
		}
	}

	[Serializable]
	public partial class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void AddPersistentListener(UnityAction call) { AddPersistentCall(call); }
		public void Invoke() { foreach (Delegate d in Calls()) ((UnityAction)d)(); }
	}

	[Serializable]
	public partial class UnityEvent<T0> : UnityEventBase
	{
		public void AddPersistentListener(UnityAction<T0> call) { AddPersistentCall(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0); }
	}

	[Serializable]
	public partial class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void AddPersistentListener(UnityAction<T0, T1> call) { AddPersistentCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Calls()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
	}

	[Serializable]
	public partial class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddCall(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { foreach (Delegate d in Calls()) ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3); }
	}
}
