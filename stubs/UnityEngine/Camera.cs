// Stand-in of the Unity engine for headless runs: UnityEngine.Camera. Nothing is rendered; it
// keeps its settings and maps points between world, viewport and screen with a perspective
// projection over the whole 1920x1080 screen. Camera.main is the first enabled
// camera on an active object tagged "MainCamera".
namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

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
			get { return (float)Screen.width / Screen.height; }
		}

		float TanHalfFov
		{
			get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = local.z;
			float d = z == 0f ? 1e-6f : z;
			return new Vector3(0.5f + local.x / (2f * d * TanHalfFov * aspect), 0.5f + local.y / (2f * d * TanHalfFov), z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * position.z * TanHalfFov * aspect, (position.y - 0.5f) * 2f * position.z * TanHalfFov, position.z);
			return transform.position + transform.rotation * local;
		}
	}
}
