using Soomla.Store;

/// <summary>
/// The game's store catalogue: coins are the currency, bought with real money in packs; crystals
/// and boost level-ups are bought with coins.
/// </summary>
public class Shop : IStoreAssets {
	private const string COINS_CURRENCY_ITEM_ID = "currency_coins";
	private const string CRYSTALS_ITEM_ID = "crystals";

	private static VirtualCurrency COINS_CURRENCY = new VirtualCurrency(
		"Coins", "", COINS_CURRENCY_ITEM_ID);

	private static VirtualCurrencyPack SMALL_COINS_PACK = new VirtualCurrencyPack(
		"500 Coins", "", "small_coins_pack", 500, COINS_CURRENCY_ITEM_ID,
		new PurchaseWithMarket("ru.cyrifen.plopandsparky.coins_pack_s", 0.99));

	private static VirtualCurrencyPack MEDIUM_COINS_PACK = new VirtualCurrencyPack(
		"1500 Coins", "", "medium_coins_pack", 1500, COINS_CURRENCY_ITEM_ID,
		new PurchaseWithMarket("ru.cyrifen.plopandsparky.coins_pack_m", 2.99));

	private static VirtualCurrencyPack LARGE_COINS_PACK = new VirtualCurrencyPack(
		"5000 Coins", "", "large_coins_pack", 5000, COINS_CURRENCY_ITEM_ID,
		new PurchaseWithMarket("ru.cyrifen.plopandsparky.coins_pack_l", 7.99));

	private static VirtualGood CRYSTALS = new SingleUseVG(
		"Crystal", "", CRYSTALS_ITEM_ID,
		new PurchaseWithVirtualItem(COINS_CURRENCY_ITEM_ID, 100));

	private static VirtualGood SMALL_CRYSTALS_PACK = new SingleUsePackVG(
		CRYSTALS_ITEM_ID, 5, "5 Crystals", "", "small_crystals_pack",
		new PurchaseWithVirtualItem(COINS_CURRENCY_ITEM_ID, 450));

	private static VirtualGood MEDIUM_CRYSTALS_PACK = new SingleUsePackVG(
		CRYSTALS_ITEM_ID, 10, "10 Crystals", "", "medium_crystals_pack",
		new PurchaseWithVirtualItem(COINS_CURRENCY_ITEM_ID, 850));

	private static VirtualGood LARGE_CRYSTALS_PACK = new SingleUsePackVG(
		CRYSTALS_ITEM_ID, 25, "25 Crystals", "", "large_crystals_pack",
		new PurchaseWithVirtualItem(COINS_CURRENCY_ITEM_ID, 2000));

	/// <summary>
	/// The store item bought to raise a boost from the given level to the next one, e.g. level 3
	/// gives "boost_level_up_3".
	/// </summary>
	public static string GetBoostLevelUpId(int level)
	{
		return "boost_level_up_" + level;
	}

	public VirtualCurrency[] GetCurrencies()
	{
		return new VirtualCurrency[] { COINS_CURRENCY };
	}

	/// <summary>
	/// Crystals, the crystal packs and one level-up item per boost level 1..9, costing 100 coins
	/// per level (level 3 to 4 costs 300).
	/// </summary>
	public VirtualGood[] GetGoods()
	{
		var goods = new System.Collections.Generic.List<VirtualGood> {
			CRYSTALS, SMALL_CRYSTALS_PACK, MEDIUM_CRYSTALS_PACK, LARGE_CRYSTALS_PACK
		};
		for (int level = 1; level <= Boost.MaxLevel; level++) {
			goods.Add(new SingleUseVG("Boost level " + (level + 1), "", GetBoostLevelUpId(level),
				new PurchaseWithVirtualItem(COINS_CURRENCY_ITEM_ID, 100 * level)));
		}
		return goods.ToArray();
	}

	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		return new VirtualCurrencyPack[] { SMALL_COINS_PACK, MEDIUM_COINS_PACK, LARGE_COINS_PACK };
	}
}
