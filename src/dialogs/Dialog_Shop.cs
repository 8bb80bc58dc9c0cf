/*
 * Store screen. On creation it fills in the coin packs, which are bought with real money and
 * looked up by product id, and the crystal packs, which are virtual goods looked up by item id and
 * bought with in-game currency. It then subscribes to the static Soomla store events. A change in
 * any currency balance updates which crystal buttons can be clicked, and each purchase opens a
 * purchase-result dialog. DialogClosed unsubscribes from the events before the base close; without
 * that, the static events would keep references to the closed dialog and keep calling its
 * handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace dialogs {
	public class Dialog_Shop : Dialog_Base {
		public UnityEngine.UI.Text            header;
		public UnityEngine.UI.Text            coinsSmallPackCountLabel;
		public UnityEngine.UI.Text            coinsMediumPackCountLabel;
		public UnityEngine.UI.Text            coinsLargePackCountLabel;
		public UnityEngine.UI.Button          coinsSmallPackPurchaseButton;
		public UnityEngine.UI.Button          coinsMediumPackPurchaseButton;
		public UnityEngine.UI.Button          coinsLargePackPurchaseButton;

		public UnityEngine.UI.Text            crystalsSmallPackCountLabel;
		public UnityEngine.UI.Text            crystalsMediumPackCountLabel;
		public UnityEngine.UI.Text            crystalsLargePackCountLabel;
		public UnityEngine.UI.Button          crystalsSmallPackPurchaseButton;
		public UnityEngine.UI.Button          crystalsMediumPackPurchaseButton;
		public UnityEngine.UI.Button          crystalsLargePackPurchaseButton;

		public override void DialogCreated ()
		{
			base.DialogCreated();

			this.SetupCurrencyPackItem(this.coinsSmallPackCountLabel, this.coinsSmallPackPurchaseButton, 
				"ru.cyrifen.plopandsparky.coins_pack_s");
			this.SetupCurrencyPackItem(this.coinsMediumPackCountLabel, this.coinsMediumPackPurchaseButton,
				"ru.cyrifen.plopandsparky.coins_pack_m");
			this.SetupCurrencyPackItem(this.coinsLargePackCountLabel, this.coinsLargePackPurchaseButton,
				"ru.cyrifen.plopandsparky.coins_pack_l");

			this.SetupCrystalsPackItem(this.crystalsSmallPackCountLabel, this.crystalsSmallPackPurchaseButton, 
				"small_crystals_pack");
			this.SetupCrystalsPackItem(this.crystalsMediumPackCountLabel, this.crystalsMediumPackPurchaseButton,
				"medium_crystals_pack");
			this.SetupCrystalsPackItem(this.crystalsLargePackCountLabel, this.crystalsLargePackPurchaseButton,
				"large_crystals_pack");

			Soomla.Store.StoreEvents.OnCurrencyBalanceChanged += this.OnCoinsCurrencyBalanceChanged;
			Soomla.Store.StoreEvents.OnItemPurchased += this.OnItemPurchased;
		}

		private void OnItemPurchased (Soomla.Store.PurchasableVirtualItem item, string payload)
		{
			// The item id is set inside the creation callback, before PresentDialog, so the result
			// dialog shows the right icon and count from the start.
			DialogManager.CreateDialog(DialogManager.DialogType.PurchaseResult, dialog => {
					dialog.GetComponent<Dialog_PurchaseResult>().purchasedItemId = item.ItemId;
					DialogManager.PresentDialog(dialog);
				});
		}

		/// <summary>
		/// Shows the pack's currency amount and its store price. It expects the product id to
		/// resolve to a currency pack bought through the market.
		/// </summary>
		private void SetupCurrencyPackItem (UnityEngine.UI.Text countLabel, UnityEngine.UI.Button priceButton, string product_id)
		{
			var pack = Soomla.Store.StoreInfo.GetPurchasableItemWithProductId(product_id) 
				as Soomla.Store.VirtualCurrencyPack;
			var market = pack.PurchaseType as Soomla.Store.PurchaseWithMarket;
			var priceLabel = priceButton.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>();
			countLabel.text = pack.CurrencyAmount.ToString();
			// When the store gives no localized price string, the numeric price is formatted as
			// currency with two decimals in the current culture, for example 0.99 as "$0.99" under
			// en-US.
			if (market.MarketItem.MarketPriceAndCurrency == string.Empty || market.MarketItem.MarketPriceAndCurrency == null) {
				priceLabel.text = market.MarketItem.Price.ToString("C2");
			} else {
				priceLabel.text = market.MarketItem.MarketPriceAndCurrency;
			}
			// Old listeners are removed first so that setting the button up again doesn't add a
			// second purchase handler.
			priceButton.onClick.RemoveAllListeners();
			priceButton.onClick.AddListener(() => {
					Soomla.Store.StoreInventory.BuyItem(pack.ItemId);
				});
		}

		private void SetupCrystalsPackItem (UnityEngine.UI.Text countLabel, UnityEngine.UI.Button priceButton, string itemId)
		{
			var pack = Soomla.Store.StoreInfo.GetItemByItemId(itemId) as Soomla.Store.SingleUsePackVG;
			var priceLabel = priceButton.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>();
			countLabel.text = pack.GoodAmount.ToString();
			// The price comes from the pack's purchase type, and the button can be clicked only
			// when the player can afford the pack.
			priceLabel.text = pack.PurchaseType.GetPrice().ToString();
			priceButton.onClick.RemoveAllListeners();
			priceButton.onClick.AddListener(() => {
					Soomla.Store.StoreInventory.BuyItem(itemId);
				});

			priceButton.interactable = pack.CanAfford();	
		}

		/// <summary>
		/// Ignores its arguments and checks all three crystal packs again on any balance change, of
		/// coins or any other currency.
		/// </summary>
		private void OnCoinsCurrencyBalanceChanged (Soomla.Store.VirtualCurrency currency, int balance, int amountAdded)
		{
			this.SetupCrystalsPackIneractableState("small_crystals_pack", this.crystalsSmallPackPurchaseButton);
			this.SetupCrystalsPackIneractableState("medium_crystals_pack", this.crystalsMediumPackPurchaseButton);
			this.SetupCrystalsPackIneractableState("large_crystals_pack", this.crystalsLargePackPurchaseButton);
		}

		private void SetupCrystalsPackIneractableState (string itemId, UnityEngine.UI.Button button)
		{
			var pack = Soomla.Store.StoreInfo.GetItemByItemId(itemId) as Soomla.Store.SingleUsePackVG;
			button.interactable = pack.CanAfford();
		}

		public void OnCloseButtonClick ()
		{
			DialogManager.CloseDialog(this.gameObject);
		}

		public override void DialogClosed ()
		{
			Soomla.Store.StoreEvents.OnCurrencyBalanceChanged -= this.OnCoinsCurrencyBalanceChanged;
			Soomla.Store.StoreEvents.OnItemPurchased -= this.OnItemPurchased;

			base.DialogClosed();
		} 
	}
}
