// Stand-in of the Unity engine for headless runs: UnityEngine.Screen, a 1920x1080 display whose
// dpi is Engine.ScreenDpi.
namespace UnityEngine
{
	public partial class Screen
	{
		public static int width
		{
			get { return 1920; }
		}

		public static int height
		{
			get { return 1080; }
		}
	}
}
