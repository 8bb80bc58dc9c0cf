// Stands in for the Soomla Store plug-in's purchase types (Soomla.Store: PurchaseType,
// PurchaseWithVirtualItem, PurchaseWithMarket, MarketItem). Market purchases are real-money
// billing: here they answer unpaid unless a test itself sets PurchaseWithMarket.TestPays.
using UnityEngine;

namespace Soomla.Store
{
	public abstract class PurchaseType
	{
		public PurchasableVirtualItem AssociatedItem;

		public abstract string GetPrice ();
		public abstract bool CanAfford ();
		public abstract void Buy (string payload);
	}

	public class PurchaseWithVirtualItem : PurchaseType
	{
		public string TargetItemId;
		public int Amount;

		public PurchaseWithVirtualItem (string targetItemId, int amount)
		{
			TargetItemId = targetItemId;
			Amount = amount;
		}

		public override string GetPrice ()
		{
			return Amount.ToString ();
		}

		public override bool CanAfford ()
		{
			return StoreInfo.GetItemByItemId (TargetItemId).GetBalance () >= Amount;
		}

		// Checks and takes the price, gives one of the item, then reports the purchase.
		public override void Buy (string payload)
		{
			if (!CanAfford ()) {
				Debug.Log ("SOOMLA: cannot afford " + AssociatedItem.ItemId + " (" + Amount + " " + TargetItemId + ")");
				throw new InsufficientFundsException (TargetItemId);
			}
			StoreInfo.GetItemByItemId (TargetItemId).Take (Amount);
			AssociatedItem.Give (1);
			Debug.Log ("SOOMLA: purchased " + AssociatedItem.ItemId + " for " + Amount + " " + TargetItemId);
			StoreEvents.OnItemPurchased (AssociatedItem, payload);
		}
	}

	public class MarketItem
	{
		public string ProductId;
		public double Price;
		public string MarketPriceAndCurrency;

		public MarketItem (string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public class PurchaseWithMarket : PurchaseType
	{
		// Test hook, off by default: when a test sets it, the billing stand-in answers paid.
		// Game and host code never set it.
		public static bool TestPays;

		public MarketItem MarketItem;

		public PurchaseWithMarket (string productId, double price)
		{
			MarketItem = new MarketItem (productId, price);
		}

		public override string GetPrice ()
		{
			return MarketItem.Price.ToString ();
		}

		public override bool CanAfford ()
		{
			return true;
		}

		public override void Buy (string payload)
		{
			if (!TestPays) {
				Debug.Log ("SOOMLA: market purchase of " + MarketItem.ProductId + " not paid (no billing here)");
				return;
			}
			Debug.Log ("SOOMLA: market purchase of " + MarketItem.ProductId + " paid (test)");
			AssociatedItem.Give (1);
			StoreEvents.OnItemPurchased (AssociatedItem, payload);
		}
	}
}
