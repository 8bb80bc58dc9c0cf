// Stand-in of the Unity engine for headless runs: UnityEngine.KeyCode (Unity's values).
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}
}
