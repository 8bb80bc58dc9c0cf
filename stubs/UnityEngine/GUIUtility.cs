// Stand-in of the Unity engine for headless runs: UnityEngine.GUIUtility. Nothing is drawn, so
// the GUI scaling is only kept.
namespace UnityEngine
{
	public partial class GUIUtility
	{
		internal static Vector2 s_Scale = Vector2.one;
		internal static Vector2 s_Pivot = Vector2.zero;

		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			s_Scale = scale;
			s_Pivot = pivotPoint;
		}
	}
}
