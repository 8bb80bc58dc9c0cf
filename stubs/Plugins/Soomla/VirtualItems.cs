// Stands in for the Soomla Store plug-in's virtual item classes (Soomla.Store: VirtualItem,
// PurchasableVirtualItem, VirtualCurrency, VirtualCurrencyPack, VirtualGood, SingleUseVG,
// SingleUsePackVG). Balances are kept in PlayerPrefs under "soomla.balance.<itemId>".
using UnityEngine;

namespace Soomla.Store
{
	public abstract class VirtualItem
	{
		public string Name;
		public string Description;
		public string ItemId;

		protected VirtualItem (string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}

		public abstract int Give (int amount);
		public abstract int Take (int amount);
		public abstract int GetBalance ();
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

		public void Buy (string payload)
		{
			PurchaseType.Buy (payload);
		}
	}

	// An item whose own balance is stored (currencies and single-use goods).
	static class Balances
	{
		public static int Get (string itemId)
		{
			return PlayerPrefs.GetInt ("soomla.balance." + itemId, 0);
		}

		public static int Change (string itemId, int delta)
		{
			int balance = Get (itemId) + delta;
			PlayerPrefs.SetInt ("soomla.balance." + itemId, balance);
			PlayerPrefs.Save ();
			return balance;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency (string name, string description, string itemId)
			: base (name, description, itemId)
		{
		}

		public override int Give (int amount)
		{
			int balance = Balances.Change (ItemId, amount);
			StoreEvents.OnCurrencyBalanceChanged (this, balance, amount);
			return balance;
		}

		public override int Take (int amount)
		{
			int balance = Balances.Change (ItemId, -amount);
			StoreEvents.OnCurrencyBalanceChanged (this, balance, -amount);
			return balance;
		}

		public override int GetBalance ()
		{
			return Balances.Get (ItemId);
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

		public override int Give (int amount)
		{
			return StoreInfo.GetItemByItemId (CurrencyItemId).Give (CurrencyAmount * amount);
		}

		public override int Take (int amount)
		{
			return StoreInfo.GetItemByItemId (CurrencyItemId).Take (CurrencyAmount * amount);
		}

		public override int GetBalance ()
		{
			return 0;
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

		public override int Give (int amount)
		{
			int balance = Balances.Change (ItemId, amount);
			StoreEvents.OnGoodBalanceChanged (this, balance, amount);
			return balance;
		}

		public override int Take (int amount)
		{
			int balance = Balances.Change (ItemId, -amount);
			StoreEvents.OnGoodBalanceChanged (this, balance, -amount);
			return balance;
		}

		public override int GetBalance ()
		{
			return Balances.Get (ItemId);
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

		public override int Give (int amount)
		{
			return StoreInfo.GetItemByItemId (GoodItemId).Give (GoodAmount * amount);
		}

		public override int Take (int amount)
		{
			return StoreInfo.GetItemByItemId (GoodItemId).Take (GoodAmount * amount);
		}

		public override int GetBalance ()
		{
			return 0;
		}
	}
}
