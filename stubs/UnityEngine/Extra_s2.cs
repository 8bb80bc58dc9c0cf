// Stand-in of the Unity engine for headless runs: additions by S2 (scenes/host) to engine classes.
namespace UnityEngine
{
	public partial class LineRenderer
	{
		// A new LineRenderer has two positions in Unity, so SetPosition(0/1) works on an
		// instantiated prefab without SetVertexCount.
		public LineRenderer()
		{
			positionCount = 2;
		}
	}
}
