/*
 * Filters canvas raycasts so that this object is not hit over any allowed item's rectangle, and is
 * hit everywhere else.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaycastBlocker : MonoBehaviour, ICanvasRaycastFilter
{
	public GameObject[]	allowedItems = null;

	bool ICanvasRaycastFilter.IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		// With no items, every point counts as a hit.
		if ((allowedItems == null) || (allowedItems.Length == 0))
		{
			return true;
		}

		foreach (GameObject go in allowedItems)
		{
			RectTransform rt = go.GetComponent<RectTransform>();

			if (rt == null)
			{
				continue;
			}

			if (RectTransformUtility.RectangleContainsScreenPoint(rt, sp, eventCamera))
			{
				return false;
			}
		}

		return true;
	}
}
