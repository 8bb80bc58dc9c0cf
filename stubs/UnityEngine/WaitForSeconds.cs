// Stand-in of the Unity engine for headless runs: UnityEngine.WaitForSeconds, a coroutine wait in
// scaled (simulated) game time.
namespace UnityEngine
{
	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}
}
