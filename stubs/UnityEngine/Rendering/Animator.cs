// Stand-in of the Unity engine for headless runs: Animator (no state machine, no clips). It keeps the
// parameters it is given and records every trigger fired, in order, in `triggers`.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Avatar : Object
	{
	}

	public partial class Animator : Behaviour
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		// Every SetTrigger, in order (a stand-in record for tests; Unity has no such list).
		public readonly List<string> triggers = new List<string>();

		public void SetTrigger(string name) { triggers.Add(name); }
		public void SetFloat(string name, float value) { floats[name] = value; }

		public float GetFloat(string name)
		{
			float v;
			return floats.TryGetValue(name, out v) ? v : 0f;
		}

		// With no state machine there are no transitions and no named states.
		public bool IsInTransition(int layerIndex) { return false; }
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	public partial struct AnimatorStateInfo
	{
		public bool IsName(string name) { return false; }
	}

	public partial struct AnimatorTransitionInfo
	{
		public bool IsName(string name) { return false; }
	}
}
