// Stand-in of the Unity engine for headless runs: UnityEngine.Bounds, an axis-aligned box.
namespace UnityEngine
{
	public partial struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}
		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }

		// True when the boxes overlap with some volume (touching faces do not count).
		public bool Intersects(Bounds other)
		{
			Vector3 a = min, b = max, c = other.min, d = other.max;
			return a.x < d.x && c.x < b.x && a.y < d.y && c.y < b.y && a.z < d.z && c.z < b.z;
		}

		public void Encapsulate(Vector3 point)
		{
			Vector3 a = Vector3.Min(min, point), b = Vector3.Max(max, point);
			m_Center = (a + b) * 0.5f;
			m_Extents = (b - a) * 0.5f;
		}

		public override string ToString()
		{
			return "Center: " + m_Center + ", Extents: " + m_Extents;
		}
	}
}
