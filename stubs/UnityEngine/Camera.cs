// Stand-in of the Unity engine for headless runs: UnityEngine.Camera. Nothing is rendered; it
// keeps its settings and maps points between world, viewport and screen with a perspective (or
// orthographic) projection over the whole 1920x1080 screen. Camera.main is the first enabled
// camera on an active object tagged "MainCamera".
namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		float m_Aspect = -1f;

		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		public static Camera main
		{
			get
			{
				foreach (GameObject go in World.Objects)
				{
					if (go.m_Destroyed || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (!ReferenceEquals(c, null) && c.enabled) return c;
				}
				return null;
			}
		}

		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height; }
			set { m_Aspect = value; }
		}

		public void ResetAspect()
		{
			m_Aspect = -1f;
		}

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		float TanHalfFov
		{
			get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			if (orthographic)
				return new Vector3(0.5f + local.x / (2f * orthographicSize * aspect), 0.5f + local.y / (2f * orthographicSize), local.z);
			float z = local.z;
			float d = z == 0f ? 1e-6f : z;
			return new Vector3(0.5f + local.x / (2f * d * TanHalfFov * aspect), 0.5f + local.y / (2f * d * TanHalfFov), z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local;
			if (orthographic)
				local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
			else
				local = new Vector3((position.x - 0.5f) * 2f * position.z * TanHalfFov * aspect, (position.y - 0.5f) * 2f * position.z * TanHalfFov, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}
	}
}
