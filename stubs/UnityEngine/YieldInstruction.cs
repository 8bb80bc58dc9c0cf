// Stand-in of the Unity engine for headless runs: UnityEngine.YieldInstruction, the base of the
// things a coroutine may yield to wait.
namespace UnityEngine
{
	public partial class YieldInstruction
	{
	}
}
