// Stand-in of the Unity engine for headless runs: UnityEngine.Collider, a volume for the plain
// trigger physics (Physics.Step): enabled colliders on active objects whose world boxes start or
// stop overlapping send OnTriggerEnter/OnTriggerExit to both objects' scripts.
namespace UnityEngine
{
	public partial class Collider : Component
	{
		public bool enabled = true;

		public Rigidbody attachedRigidbody
		{
			get { return ReferenceEquals(m_GameObject, null) ? null : m_GameObject.GetComponentInParent<Rigidbody>(); }
		}

		// The world-space box; a plain Collider is a unit box around its object.
		public virtual Bounds bounds
		{
			get { return WorldBox(Vector3.zero, Vector3.one); }
		}

		internal Bounds WorldBox(Vector3 center, Vector3 size)
		{
			Vector3 h = size * 0.5f;
			Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
				b.Encapsulate(transform.TransformPoint(corner));
			}
			return b;
		}
	}
}
