// Stand-in of the Unity engine for headless runs: UnityEngine.UI.ScrollRect. Dragging moves the
// content (clamped to the viewport, no inertia); onValueChanged fires with the normalized position
// whenever the content has moved, as in Unity's LateUpdate.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public partial class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		Vector2 pointerStart, contentStart, lastNormalized;
		bool dragging, seen;

		RectTransform viewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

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

		float Axis(int axis)
		{
			Vector2 cMin, cMax, vMin, vMax;
			Extents(out cMin, out cMax, out vMin, out vMax);
			float cSize = cMax[axis] - cMin[axis], vSize = vMax[axis] - vMin[axis];
			if (cSize <= vSize) return vMin[axis] > cMin[axis] ? 1f : 0f;
			return (vMin[axis] - cMin[axis]) / (cSize - vSize);
		}

		void SetAxis(int axis, float value)
		{
			Vector2 cMin, cMax, vMin, vMax;
			Extents(out cMin, out cMax, out vMin, out vMax);
			float hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
			float offset = (vMin[axis] - value * hidden) - cMin[axis];
			Vector3 p = content.localPosition;
			p[axis] += offset;
			content.localPosition = p;
		}

		public float horizontalNormalizedPosition { get { return Axis(0); } set { SetAxis(0, value); } }
		public float verticalNormalizedPosition { get { return Axis(1); } set { SetAxis(1, value); } }
		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
		}

		Camera EventCamera()
		{
			Canvas c = GetComponentInParent<Canvas>();
			return c != null && c.renderMode != RenderMode.ScreenSpaceOverlay ? c.worldCamera : null;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive() || content == null) return;
			dragging = RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, EventCamera(), out pointerStart);
			contentStart = content.anchoredPosition;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!dragging || !IsActive()) return;
			Vector2 local;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, EventCamera(), out local)) return;
			Vector2 pos = contentStart + (local - pointerStart);
			if (!horizontal) pos.x = content.anchoredPosition.x;
			if (!vertical) pos.y = content.anchoredPosition.y;
			content.anchoredPosition = pos;
			Clamp();
		}

		public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }

		// Keeps the content covering the viewport (Unity's Clamped movement).
		void Clamp()
		{
			Vector2 cMin, cMax, vMin, vMax;
			Extents(out cMin, out cMax, out vMin, out vMax);
			Vector3 p = content.localPosition;
			for (int axis = 0; axis < 2; axis++)
			{
				if (axis == 0 ? !horizontal : !vertical) continue;
				float cSize = cMax[axis] - cMin[axis], vSize = vMax[axis] - vMin[axis];
				float shift = 0f;
				if (cSize <= vSize) shift = vMin[axis] - cMin[axis];
				else if (cMin[axis] > vMin[axis]) shift = vMin[axis] - cMin[axis];
				else if (cMax[axis] < vMax[axis]) shift = vMax[axis] - cMax[axis];
				p[axis] += shift;
			}
			content.localPosition = p;
		}

		protected virtual void LateUpdate()
		{
			if (content == null) return;
			Vector2 n = normalizedPosition;
			if (seen && n == lastNormalized) return;
			bool first = !seen;
			seen = true;
			lastNormalized = n;
			if (!first) onValueChanged.Invoke(n);
		}
	}
}
