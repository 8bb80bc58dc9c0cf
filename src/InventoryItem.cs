using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A boost in the inventory dialog: shows the boost's small icon (the locked icon while the boost is
/// locked) and sits either in its tray slot or in an equipment slot. A null boost is an empty
/// placeholder that shows nothing.
/// </summary>
public class InventoryItem : MonoBehaviour {

	/// <summary>
	/// The tray slot the item returns to when it is not equipped.
	/// </summary>
	public RectTransform inventoryTraySlot;

	private Boost _boost;
	public Boost boost
	{
		get {
			return _boost;
		}
		set {
			_boost = value;

			var image = GetComponent<Image>();
			image.enabled = _boost != null;
			if (_boost != null) {
				image.sprite = IconForBoost(_boost);
			}
		}
	}

	/// <summary>
	/// The small icon of the boost, or the locked icon while it is locked.
	/// </summary>
	public static Sprite IconForBoost(Boost boost)
	{
		if (boost.locked) {
			return InventoryScript.instance.lockedBoostIcon;
		}
		return InventoryScript.instance.smallIcons[(int)boost.type];
	}

	/// <summary>
	/// Puts the item back into its tray slot, over the slot's background icon, at once (every caller
	/// passes animated = false). An item still held by the pointer settles in the slot when the drag
	/// ends (Dragable rescales it then).
	/// </summary>
	public void MoveToTraySlot(bool animated)
	{
		transform.SetParent(inventoryTraySlot, false);
		transform.SetAsLastSibling();

		if (Dragable.itemBeingDragged == gameObject) {
			StartCoroutine(SettleInTraySlotAfterDrag());
			return;
		}

		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
	}

	private IEnumerator SettleInTraySlotAfterDrag()
	{
		while (Dragable.itemBeingDragged == gameObject) {
			yield return null;
		}
		// Dropped on an equipment slot meanwhile: that slot holds it now.
		if (transform.parent == inventoryTraySlot) {
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Places the item into the equipment slot the inventory has it equipped in, and tells the
	/// slot it holds it, so taking it out later is reported as a removal.
	/// </summary>
	public void MoveToEquippedInventorySlot(RectTransform slot)
	{
		transform.SetParent(slot, false);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		slot.GetComponent<Dropable>().item = gameObject;
	}

	/// <summary>
	/// Called when the item was dropped on an equipment slot. The drop may have sent it to the tray
	/// first (when it replaced itself), so it is put under the slot again; the scale is left to
	/// Dragable, which restores it when the drag ends.
	/// </summary>
	public void DropToEquippedInventorySlot(RectTransform slot)
	{
		transform.SetParent(slot, false);
		transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// The item shows the locked icon, swells and shrinks back, then shows the boost's icon.
	/// Runs on a Lerper, so it may be started while the dialog is still hidden.
	/// </summary>
	public void PlayUnlockAnimation()
	{
		var image = GetComponent<Image>();
		image.sprite = InventoryScript.instance.lockedBoostIcon;

		var lerper = GetComponent<Lerper>();
		if (lerper == null) {
			lerper = gameObject.AddComponent<Lerper>();
		}
		lerper.Lerp(Vector3.one, 1.5f * Vector3.one, 2f, true, 0.5f, (val, finished) => {
			transform.localScale = val;
			if (finished) {
				image.sprite = IconForBoost(_boost);
			}
		});
	}
}
