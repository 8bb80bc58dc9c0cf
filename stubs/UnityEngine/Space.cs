// Stand-in of the Unity engine for headless runs: UnityEngine.Space (Translate/Rotate frames).
namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}
}
