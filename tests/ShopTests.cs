// The shop: crystal packs bought with coins, coin packs through the market (unpaid here,
// and not to be minted through prefs), and the purchase result.
using dialogs;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest {
	const string Shop = "UI/Dialogs/Dialog_Shop(Clone)/Window";

	/// <summary>Boots, plays level 0 and opens the shop from the inventory dialog.</summary>
	void OpenShop(int coins) {
		Open("Bootstrap");
		Assert.True(RunUntil(() => GameObject.FindObjectOfType<GameModeSelectionSceneScript>() != null && SoomlaStore.Initialized, 10));
		StoreInventory.GiveItem("currency_coins", coins);
		Do("click Root/Canvas/Game Button");
		Assert.True(RunUntil(() => LevelScript.levelMap != null, 15));
		Do("click UI/Game/Top Panel/Inventory Button", "wait 0.5", "click UI/Dialogs/Dialog_Inventory(Clone)/Window/Shop Button", "wait 0.5");
		Assert.NotNull(DialogManager.GetOpenedDialog(DialogManager.DialogType.Shop));
	}

	static Dialog_Base PurchaseResult() {
		return DialogManager.GetOpenedDialog(DialogManager.DialogType.PurchaseResult);
	}

	[Fact]
	public void CrystalPackBoughtWithCoinsShowsPurchaseResult() {
		OpenShop(450);
		Assert.Equal("5", Find(Shop + "/Crystals Small Count").GetComponent<Text>().text);
		Do("click " + Shop + "/Crystals Small Button", "wait 0.5");

		Assert.Equal(0, StoreInventory.GetItemBalance("currency_coins"));
		Assert.Equal(5 + 5, StoreInventory.GetItemBalance("crystals"));
		Assert.NotNull(PurchaseResult());
		Assert.Equal("5", Find("UI/Dialogs/Dialog_PurchaseResult(Clone)/Window/Count").GetComponent<Text>().text);
		// With the coins spent the pack can no longer be bought.
		Assert.False(Find(Shop + "/Crystals Small Button").GetComponent<Button>().interactable);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MarketCoinPackChangesNothingUnlessPaid(bool paid) {
		OpenShop(400);
		Assert.False(Find(Shop + "/Crystals Small Button").GetComponent<Button>().interactable);
		PurchaseWithMarket.TestPays = paid;
		Do("click " + Shop + "/Coins Small Button", "wait 0.5");

		// Nor does the host's prefs command mint coins.
		Do("prefs soomla.balance.currency_coins int 5000");
		Assert.Equal(paid ? 900 : 400, StoreInventory.GetItemBalance("currency_coins"));
		Assert.Equal(5, StoreInventory.GetItemBalance("crystals"));
		Assert.Equal(paid, PurchaseResult() != null);
		// Coins arriving make the crystal pack affordable.
		Assert.Equal(paid, Find(Shop + "/Crystals Small Button").GetComponent<Button>().interactable);
		if (paid) {
			Assert.Equal("500", Find("UI/Dialogs/Dialog_PurchaseResult(Clone)/Window/Count").GetComponent<Text>().text);
		}
	}
}
