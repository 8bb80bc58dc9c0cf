// Stands in for the Soomla Store plug-in's store API (Soomla.Store: IStoreAssets, SoomlaStore,
// StoreInfo, StoreInventory, StoreEvents and its exceptions). The catalogue comes from the
// game's IStoreAssets; balances live in PlayerPrefs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		VirtualCurrency[] GetCurrencies ();
		VirtualGood[] GetGoods ();
		VirtualCurrencyPack[] GetCurrencyPacks ();
	}

	public class InsufficientFundsException : Exception
	{
		public InsufficientFundsException (string itemId)
			: base ("Not enough " + itemId)
		{
		}
	}

	public class VirtualItemNotFoundException : Exception
	{
		public VirtualItemNotFoundException (string itemId)
			: base ("No virtual item with id " + itemId)
		{
		}
	}

	public static class SoomlaStore
	{
		public static bool Initialized { get; private set; }

		public static void Initialize (IStoreAssets storeAssets)
		{
			// Calling Initialize again reloads the catalogue and fires the event again, whereas
			// Soomla refuses a second initialization and returns false.
			StoreInfo.SetStoreAssets (storeAssets);
			Initialized = true;
			Debug.Log ("SOOMLA: store initialized");
			StoreEvents.OnSoomlaStoreInitialized ();
		}
	}

	public static class StoreInfo
	{
		static Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem> ();
		static Dictionary<string, PurchasableVirtualItem> itemsByProductId = new Dictionary<string, PurchasableVirtualItem> ();

		public static void SetStoreAssets (IStoreAssets storeAssets)
		{
			items.Clear ();
			itemsByProductId.Clear ();
			foreach (var currency in storeAssets.GetCurrencies ()) {
				items[currency.ItemId] = currency;
			}
			var purchasables = new List<PurchasableVirtualItem> (storeAssets.GetGoods ());
			purchasables.AddRange (storeAssets.GetCurrencyPacks ());
			foreach (var item in purchasables) {
				items[item.ItemId] = item;
				var market = item.PurchaseType as PurchaseWithMarket;
				if (market != null) {
					itemsByProductId[market.MarketItem.ProductId] = item;
				}
			}
		}

		// Null when no such item.
		public static VirtualItem GetItemByItemId (string itemId)
		{
			// For an unknown id this gives null, as does the product-id lookup below, whereas
			// Soomla's StoreInfo throws VirtualItemNotFoundException; here only Get throws.
			VirtualItem item;
			items.TryGetValue (itemId, out item);
			return item;
		}

		public static PurchasableVirtualItem GetPurchasableItemWithProductId (string productId)
		{
			PurchasableVirtualItem item;
			itemsByProductId.TryGetValue (productId, out item);
			return item;
		}

		internal static VirtualItem Get (string itemId)
		{
			var item = GetItemByItemId (itemId);
			if (item == null) {
				throw new VirtualItemNotFoundException (itemId);
			}
			return item;
		}
	}

	public static class StoreInventory
	{
		public static void BuyItem (string itemId)
		{
			BuyItem (itemId, string.Empty);
		}

		public static void BuyItem (string itemId, string payload)
		{
			((PurchasableVirtualItem)StoreInfo.Get (itemId)).PurchaseType.Buy (payload);
		}

		public static bool CanAfford (string itemId)
		{
			return ((PurchasableVirtualItem)StoreInfo.Get (itemId)).CanAfford ();
		}

		public static int GetItemBalance (string itemId)
		{
			return StoreInfo.Get (itemId).GetBalance ();
		}

		public static void GiveItem (string itemId, int amount)
		{
			StoreInfo.Get (itemId).Give (amount);
		}

		public static void TakeItem (string itemId, int amount)
		{
			StoreInfo.Get (itemId).Take (amount);
		}
	}

	public static class StoreEvents
	{
		public static Action OnSoomlaStoreInitialized = delegate {};
		public static Action<PurchasableVirtualItem, string> OnItemPurchased = delegate {};
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged = delegate {};
	}
}
