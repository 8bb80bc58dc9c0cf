/*
 * Lets a UI element be dragged with the pointer and puts it back if nothing re-parents it during
 * the drag. OnBeginDrag saves the parent, position and sibling index, and enlarges the item.
 * OnDrag moves it to the pointer. OnEndDrag restores the saved layout and scale, using state that
 * only OnBeginDrag sets.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Dragable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public static GameObject itemBeingDragged;
	
	Vector3 initialPosition;
	Transform initialParent;
	int siblingIndex;

	public Transform parentOnDragging;

	bool dragging;

	public float onDragScale = 1.6f;

	public bool draggingEnabled = true;

	public void OnBeginDrag(PointerEventData eventData)
	{
		// When dragging is disabled, the dragging flag stays false, so OnDrag and OnEndDrag do
		// nothing for this drag.
		if (!this.draggingEnabled) return;

		dragging = true;
		itemBeingDragged = gameObject;
		initialParent = transform.parent;
		initialPosition = transform.position;
		siblingIndex = transform.GetSiblingIndex();

		if (parentOnDragging != null) {
			transform.SetParent(parentOnDragging);
		}

		transform.localScale = onDragScale * transform.localScale;

		// Turning off raycast blocking lets pointer hits pass through the dragged item to whatever
		// lies beneath it.
		GetComponent<CanvasGroup> ().blocksRaycasts = false;
	}
	public void OnEndDrag (PointerEventData eventData)
	{
		if (!dragging) return;

		itemBeingDragged = null;
		dragging = false;

		// The item is put back only if its parent is still the original one or the drag parent;
		// any other parent set during the drag keeps its new place.
		if (transform.parent == initialParent || transform.parent == parentOnDragging) {
			transform.position = initialPosition;
			transform.SetParent(initialParent);
			transform.SetSiblingIndex(siblingIndex);
		}

		// Undoes the enlargement, for example 1 × 1.6 = 1.6 back to 1.6 / 1.6 = 1.
		transform.localScale = transform.localScale / onDragScale;

		GetComponentInParent<CanvasGroup>().blocksRaycasts = true;
	}
	public void OnDrag (PointerEventData eventData)
	{
		if (!dragging) return;

		Vector2 localPointerPos;
		var canvas = GetComponentInParent<Canvas>();
		// Converts the mouse position into the canvas's local space through the canvas camera,
		// then back to world space for transform.position.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, 
		                                                        canvas.worldCamera, out localPointerPos);
		transform.position = canvas.transform.TransformPoint(localPointerPos);

	}
}
