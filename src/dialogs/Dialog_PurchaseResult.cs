/*
 * Shows the icon and amount of a just-purchased store item. Setting purchasedItemId refreshes
 * both, so the id must be set after the referenced UI exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dialogs {
	public class Dialog_PurchaseResult : Dialog_Base {
		public Sprite          smallCoinsPackSprite;
		public Sprite          mediumCoinsPackSprite;
		public Sprite          largeCoinsPackSprite;
		public Sprite          smallCrystalsPackSprite;
		public Sprite          mediumCrystalsPackSprite;
		public Sprite          largeCrystalsPackSprite;
		public UnityEngine.UI.Image     itemIconRef;
		public UnityEngine.UI.Text      countLabelRef;

		private string                  _purchasedItemId;

		public string purchasedItemId {
			get {
				return this._purchasedItemId;
			}
			set {
				this._purchasedItemId = value;
				this.RefreshIcon();
			}
		}

		private void RefreshIcon ()
		{
			// Ids outside the six known pack ids give a null sprite.
			Sprite icon = null;
			if (this._purchasedItemId == "small_coins_pack") {	
				icon = this.smallCoinsPackSprite;
			} else if (this._purchasedItemId == "medium_coins_pack") {
				icon = this.mediumCoinsPackSprite;
			} else if (this._purchasedItemId == "large_coins_pack") {
				icon = this.largeCoinsPackSprite;
			} else if (this._purchasedItemId == "small_crystals_pack") {
				icon = this.smallCrystalsPackSprite;
			} else if (this._purchasedItemId == "medium_crystals_pack") {
				icon = this.mediumCrystalsPackSprite;
			} else if (this._purchasedItemId == "large_crystals_pack") {
				icon = this.largeCrystalsPackSprite;
			}
			this.itemIconRef.sprite = icon;
			// The label falls back to "0" when the item is neither a single-use goods pack nor a
			// currency pack. A single-use pack shows its goods amount; a currency pack shows its
			// currency amount.
			this.countLabelRef.text = "0";

			var obtainedItem = Soomla.Store.StoreInfo.GetItemByItemId(this._purchasedItemId);
			var obtainedGoodPack = obtainedItem as Soomla.Store.SingleUsePackVG;
			if (obtainedGoodPack != null) {
				this.countLabelRef.text = obtainedGoodPack.GoodAmount.ToString();
			} else {
				var obtainedCurrencyPack = obtainedItem as Soomla.Store.VirtualCurrencyPack;
				if (obtainedCurrencyPack != null) {
					this.countLabelRef.text = obtainedCurrencyPack.CurrencyAmount.ToString();
				}
			}
		}

		public void OnCloseButtonClick ()
		{
			DialogManager.CloseDialog(this.gameObject);
		}
	}
}
