// Stand-in of the Unity engine for headless runs: Renderer, MeshRenderer, SpriteRenderer, LineRenderer,
// TextMesh (state only; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Renderer : Component
	{
		public bool enabled = true;

		Material m_Shared;
		bool m_Instanced;

		// Like Unity, the first read makes this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (m_Shared == null) m_Shared = new Material((Shader)null) { name = "Default-Material" };
				if (!m_Instanced)
				{
					m_Shared = new Material(m_Shared) { name = m_Shared.name + " (Instance)" };
					m_Instanced = true;
				}
				return m_Shared;
			}
			set { m_Shared = value; m_Instanced = true; }
		}

		// Seen by the main camera: enabled, active and its position inside the main camera's view.
		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy) return false;
				Camera cam = Camera.main;
				if (cam == null) return false;
				Vector3 v = cam.WorldToViewportPoint(transform.position);
				return v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
			}
		}
	}

	public partial class MeshRenderer : Renderer
	{
	}

	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public partial class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public float startWidth = 1f, endWidth = 1f;
		// A new LineRenderer has two positions, as in Unity.
		readonly List<Vector3> positions = new List<Vector3> { Vector3.zero, Vector3.zero };

		public int positionCount
		{
			get { return positions.Count; }
			set
			{
				while (positions.Count < value) positions.Add(Vector3.zero);
				if (positions.Count > value) positions.RemoveRange(value, positions.Count - value);
			}
		}

		public void SetVertexCount(int count) { positionCount = count; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
	}

	public partial class TextMesh : Component
	{
	}
}
