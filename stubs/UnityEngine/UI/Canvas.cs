// Stand-in of the Unity engine for headless runs: Canvas, CanvasGroup, RenderMode, ICanvasRaycastFilter.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public partial class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public int sortingOrder;
		// Set by the scene (Unity's CanvasScaler computes it from the screen size); 1 = canvas units are pixels.
		public float scaleFactor = 1f;
	}

	public partial class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return blocksRaycasts; }
	}
}
