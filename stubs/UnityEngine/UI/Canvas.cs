// Stand-in of the Unity engine for headless runs: Canvas, CanvasGroup, ICanvasRaycastFilter.
namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public partial class Canvas : Behaviour
	{
		public Camera worldCamera;
		// Set by the scene (Unity's CanvasScaler computes it from the screen size); 1 = canvas units are pixels.
		public float scaleFactor = 1f;
	}

	public partial class CanvasGroup : Behaviour
	{
		public bool blocksRaycasts = true;
	}
}
