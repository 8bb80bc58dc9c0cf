using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A slot of the inventory tray. It holds one item, the info button of the item's boost and the
/// background icon that stays in the slot while the item is equipped; both show only for a slot
/// with a boost (the info button only once the boost is unlocked). Refreshes when the boost
/// levels up.
/// </summary>
public class InventoryItemTraySlot : MonoBehaviour {

	public Button boostInfoButton;
	public Image backgroundIcon;

	private InventoryItem _item;
	public InventoryItem item
	{
		get {
			return _item;
		}
		set {
			_item = value;
			Refresh();
		}
	}

	void Awake()
	{
		Refresh();
	}

	void OnDestroy()
	{
		// The dialog adds this listener for each slot; a destroyed slot must not hear level-ups.
		if (InventoryScript.instance != null) {
			InventoryScript.instance.boostLevelUpEvent.RemoveListener(OnBoostLevelUp);
		}
	}

	public void OnBoostLevelUp(Boost.Type bt, int level)
	{
		if (_item != null && _item.boost != null && _item.boost.type == bt) {
			_item.boost = InventoryScript.instance.GetBoost(bt);
			Refresh();
		}
	}

	private void Refresh()
	{
		Boost boost = _item != null ? _item.boost : null;

		backgroundIcon.gameObject.SetActive(boost != null);
		boostInfoButton.gameObject.SetActive(boost != null && !boost.locked);
		if (boost != null) {
			backgroundIcon.sprite = InventoryItem.IconForBoost(boost);
		}
	}
}
