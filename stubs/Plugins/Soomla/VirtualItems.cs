// Stands in for the Soomla Store plug-in's virtual item classes (Soomla.Store: VirtualItem,
// PurchasableVirtualItem, VirtualCurrency, VirtualCurrencyPack, VirtualGood, SingleUseVG,
// SingleUsePackVG). Balances are kept in PlayerPrefs under "soomla.balance.<itemId>".
using UnityEngine;

namespace Soomla.Store
{
	public abstract class VirtualItem
	{
		public string ItemId;

		protected VirtualItem (string name, string description, string itemId)
		{
			// Name and description are dropped here, whereas Soomla's VirtualItem keeps them.
			ItemId = itemId;
		}

		public virtual void Give (int amount)
		{
			// Goods change balance here without any event, whereas Soomla raises
			// OnGoodBalanceChanged.
			PlayerPrefs.SetInt ("soomla.balance." + ItemId, GetBalance () + amount);
			PlayerPrefs.Save ();
		}

		public void Take (int amount)
		{
			Give (-amount);
		}

		public int GetBalance ()
		{
			return PlayerPrefs.GetInt ("soomla.balance." + ItemId, 0);
		}
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem (string name, string description, string itemId, PurchaseType purchaseType)
			: base (name, description, itemId)
		{
			PurchaseType = purchaseType;
			PurchaseType.AssociatedItem = this;
		}

		public bool CanAfford ()
		{
			return PurchaseType.CanAfford ();
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency (string name, string description, string itemId)
			: base (name, description, itemId)
		{
		}

		public override void Give (int amount)
		{
			base.Give (amount);
			StoreEvents.OnCurrencyBalanceChanged (this, GetBalance (), amount);
		}
	}

	// A pack has no balance of its own: giving it gives its amount of its currency.
	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack (string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base (name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}

		public override void Give (int amount)
		{
			StoreInfo.GetItemByItemId (CurrencyItemId).Give (CurrencyAmount * amount);
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood (string name, string description, string itemId, PurchaseType purchaseType)
			: base (name, description, itemId, purchaseType)
		{
		}
	}

	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG (string name, string description, string itemId, PurchaseType purchaseType)
			: base (name, description, itemId, purchaseType)
		{
		}
	}

	// A pack of a single-use good: giving it gives its amount of the good.
	public class SingleUsePackVG : VirtualGood
	{
		public string GoodItemId;
		public int GoodAmount;

		public SingleUsePackVG (string goodItemId, int amount, string name, string description, string itemId, PurchaseType purchaseType)
			: base (name, description, itemId, purchaseType)
		{
			GoodItemId = goodItemId;
			GoodAmount = amount;
		}

		public override void Give (int amount)
		{
			StoreInfo.GetItemByItemId (GoodItemId).Give (GoodAmount * amount);
		}
	}
}
