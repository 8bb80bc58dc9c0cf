// Stand-in of the Unity engine for headless runs: UnityEngine.CameraClearFlags.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3
	}
}
