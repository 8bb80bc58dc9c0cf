// The store as the game's Shop catalogue sets it up (through the Soomla stand-in; the market's coin
// packs are covered by ShopTests), and the boost inventory: equipping, levelling up within bounds,
// the first-use trigger, saving and restoring.
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest {
	const string Coins = "currency_coins";

	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts from a freshly opened
	/// Preloader.
	/// </summary>
	public StoreTests() {
		Open("Preloader");
	}

	/// <summary>
	/// Each row gives the item id, its price in coins and the crystals it adds.
	/// </summary>
	[Theory]
	[InlineData("crystals", 100, 1)]
	[InlineData("large_crystals_pack", 2000, 25)]
	public void ItemsBoughtWithCoinsNeedTheirFullPrice(string itemId, int price, int crystals) {
		int startCrystals = StoreInventory.GetItemBalance("crystals");
		// The balance after this call equals price - 1, so coins start at zero. For crystals that
		// means 99 coins, one short of 100.
		StoreInventory.GiveItem(Coins, price - 1);
		Assert.False(StoreInventory.CanAfford(itemId));
		// A refused purchase must leave both coins and crystals unchanged.
		Assert.Throws<InsufficientFundsException>(() => StoreInventory.BuyItem(itemId));
		Assert.Equal(new[] { price - 1, startCrystals }, new[] { StoreInventory.GetItemBalance(Coins), StoreInventory.GetItemBalance("crystals") });

		// With the last coin the balance reaches the full price. Buying then spends it all, e.g.
		// 100 coins become 0 and crystals rise by 1.
		StoreInventory.GiveItem(Coins, 1);
		Assert.True(StoreInventory.CanAfford(itemId));
		StoreInventory.BuyItem(itemId);
		Assert.Equal(new[] { 0, startCrystals + crystals }, new[] { StoreInventory.GetItemBalance(Coins), StoreInventory.GetItemBalance("crystals") });
	}

	[Fact]
	public void BoostsEquipLevelUpToTheMaximumAndAreRestored() {
		InventoryScript inv = InventoryScript.instance;
		List<string> events = new List<string>();
		inv.boostEquippedEvent.AddListener((t, slot) => events.Add("equip " + t + " " + slot));
		inv.boostUnequippedEvent.AddListener((t, slot) => events.Add("unequip " + t + " " + slot));
		inv.boostLevelUpEvent.AddListener((t, level) => events.Add("level " + t + " " + level));
		// Three slots, numbered 0 to 2, as used below.
		Assert.Equal(3, inv.GetNumberOfEquipementSlots());
		Assert.True(inv.boosts.TrueForAll(b => b.locked));

		inv.EquipBoost(Boost.Type.Ice, 2);
		inv.EquipBoost(Boost.Type.Shaman, 0);
		inv.EquipBoost(Boost.Type.Coal, 1);
		inv.UnequipBoost(Boost.Type.Coal, 1);
		Assert.Equal(2, inv.GetEquipementSlot(Boost.Type.Ice));
		Assert.Null(inv.GetEquippedBoost(1));
		Assert.False(inv.IsBoostEquipped(Boost.Type.Coal));
		// Fire starts at level 0, so these calls take it to 9, and one more call is out of bounds.
		for (int i = 0; i < Boost.MaxLevel; i++) {
			inv.LevelBoostUp(Boost.Type.Fire);
		}
		Assert.Throws<Boost.BoostLevelOutOfBoundsException>(() => inv.LevelBoostUp(Boost.Type.Fire));
		Assert.Equal(9, inv.boosts[0].level);
		// Listeners receive events in call order: equips, then the unequip, then each level-up.
		Assert.Equal(new[] { "equip Ice 2", "equip Shaman 0", "equip Coal 1", "unequip Coal 1", "level Fire 1" }, events.GetRange(0, 5));
		Assert.Equal("level Fire 9", events[events.Count - 1]);
		// A locked boost acts on its first use only; one not equipped never does.
		Assert.True(inv.BoostEquippedAndWillTrigger(Boost.Type.Shaman));
		Assert.False(inv.BoostEquippedAndWillTrigger(Boost.Type.Shaman));
		Assert.False(inv.BoostEquippedAndWillTrigger(Boost.Type.Fire));
		// Levels are passed as strings. Level 14 unlocks Coal, while level 5 unlocks nothing.
		Assert.Equal(Boost.Type.Coal, InventoryScript.BoostUnlockedAtLevel("14").type);
		Assert.Null(InventoryScript.BoostUnlockedAtLevel("5"));

		// Prefs are saved before the engine reset, so reopening the Preloader acts like a restart
		// that reads them back.
		PlayerPrefs.Save();
		Engine.Reset(Root, data);
		Scenes.RegisterAll();
		Open("Preloader");
		inv = InventoryScript.instance;
		Assert.Equal(new[] { 9, 0, 0, 0 }, inv.boosts.ConvertAll(b => b.level));
		// Coal was unequipped from slot 1, so only slots 0 and 2 come back filled.
		Assert.Equal(new Boost.Type?[] { Boost.Type.Shaman, null, Boost.Type.Ice }, new[] { 0, 1, 2 }.Select(s => inv.GetEquippedBoost(s) == null ? (Boost.Type?)null : inv.GetEquippedBoost(s).type));
		// Shaman's first trigger was used before the restart and must stay used after it.
		Assert.False(inv.BoostEquippedAndWillTrigger(Boost.Type.Shaman));
	}
}
