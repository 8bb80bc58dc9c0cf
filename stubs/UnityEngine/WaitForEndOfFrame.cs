// Stand-in of the Unity engine for headless runs: UnityEngine.WaitForEndOfFrame, resumes a
// coroutine after OnGUI at the end of the frame.
namespace UnityEngine
{
	public sealed partial class WaitForEndOfFrame : YieldInstruction
	{
	}
}
