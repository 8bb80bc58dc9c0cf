// Stand-in of the Unity engine for headless runs: UnityEngine.SystemLanguage.
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English = 10, German = 15, Russian = 30,
		Unknown = 42
	}
}
