// Stand-in of the Unity engine for headless runs: UnityEngine.BoxCollider, a box given by center
// and size in the object's local space.
namespace UnityEngine
{
	public partial class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get { return WorldBox(center, size); }
		}
	}
}
