// Stand-in of the Unity engine for headless runs: UnityEngine.UI.ScrollRect. Dragging moves the
// content (clamped to the view, no inertia).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform content;

		Vector2 pointerStart, contentStart;
		bool dragging;

		RectTransform viewRect { get { return transform as RectTransform; } }

		// Content and view extents in the view's local space.
		void Extents(out Vector2 cMin, out Vector2 cMax, out Vector2 vMin, out Vector2 vMax)
		{
			Rect vr = viewRect.rect;
			vMin = vr.min; vMax = vr.max;
			Rect cr = content.rect;
			Vector2 a = viewRect.InverseTransformPoint(content.TransformPoint(cr.min));
			Vector2 b = viewRect.InverseTransformPoint(content.TransformPoint(cr.max));
			cMin = Vector2.Min(a, b); cMax = Vector2.Max(a, b);
		}

		// The canvases are screen-space overlay: no event camera.
		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive() || content == null) return;
			dragging = RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out pointerStart);
			contentStart = content.anchoredPosition;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!dragging || !IsActive()) return;
			Vector2 local;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out local)) return;
			content.anchoredPosition = contentStart + (local - pointerStart);
			Clamp();
		}

		public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }

		// Keeps the content covering the view (Unity's Clamped movement).
		void Clamp()
		{
			Vector2 cMin, cMax, vMin, vMax;
			Extents(out cMin, out cMax, out vMin, out vMax);
			Vector3 p = content.localPosition;
			for (int axis = 0; axis < 2; axis++)
			{
				float cSize = cMax[axis] - cMin[axis], vSize = vMax[axis] - vMin[axis];
				float shift = 0f;
				if (cSize <= vSize) shift = vMin[axis] - cMin[axis];
				else if (cMin[axis] > vMin[axis]) shift = vMin[axis] - cMin[axis];
				else if (cMax[axis] < vMax[axis]) shift = vMax[axis] - cMax[axis];
				p[axis] += shift;
			}
			content.localPosition = p;
		}
	}
}
