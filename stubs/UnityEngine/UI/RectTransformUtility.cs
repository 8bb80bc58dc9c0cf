// Stand-in of the Unity engine for headless runs: RectTransformUtility, plain geometry between the
// screen and a RectTransform's plane (camera null = screen-space overlay, world units are pixels).
namespace UnityEngine
{
	public sealed partial class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			Vector3 v = cam.WorldToViewportPoint(worldPoint);
			// Scales the viewport point by the whole screen, so it matches Unity's
			// cam.WorldToScreenPoint only for a camera that fills the screen; Unity uses the
			// camera's pixel rect.
			return new Vector2(v.x * Screen.width, v.y * Screen.height);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector2.zero;
			Vector3 origin, dir;
			if (cam == null)
			{
				origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
				dir = Vector3.forward;
			}
			else
			{
				float vx = screenPoint.x / Screen.width, vy = screenPoint.y / Screen.height;
				origin = cam.ViewportToWorldPoint(new Vector3(vx, vy, 1f));
				dir = cam.ViewportToWorldPoint(new Vector3(vx, vy, 2f)) - origin;
			}
			Vector3 normal = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(dir, normal);
			if (Mathf.Abs(denom) < 1E-06f) return false;
			// A negative t, a plane behind the ray's start, still gives true in this stub, unlike
			// Unity, whose plane raycast reports no hit there.
			float t = Vector3.Dot(rect.position - origin, normal) / denom;
			worldPoint = origin + dir * t;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local)) return false;
			return rect.rect.Contains(local);
		}
	}
}
