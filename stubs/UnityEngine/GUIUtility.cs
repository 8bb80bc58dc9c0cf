// Stand-in of the Unity engine for headless runs: UnityEngine.GUIUtility. Nothing is drawn, so
// the GUI scaling has nothing to scale.
namespace UnityEngine
{
	public partial class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
		}
	}
}
