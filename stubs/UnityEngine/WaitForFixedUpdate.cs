// Stand-in of the Unity engine for headless runs: UnityEngine.WaitForFixedUpdate, resumes a
// coroutine after the next fixed step.
namespace UnityEngine
{
	public sealed partial class WaitForFixedUpdate : YieldInstruction
	{
	}
}
