// Boosts: unlock dialog, inventory tray, equip by drag and drop, tutorial, level-up with
// coins or an alert leading to the shop, boosts acting in play.
using System.IO;
using dialogs;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoostTests : GameTest {
	/// <summary>
	/// Hierarchy paths from the scene root; dialogs carry "(Clone)" because they are instantiated
	/// from prefabs.
	/// </summary>
	const string Inventory = "UI/Dialogs/Dialog_Inventory(Clone)/Window";
	const string FirstSlot = Inventory + "/Slots/Row 1/Inventory Item Slot(Clone)";
	const string LevelUp = "UI/Dialogs/Dialog_BoostLevelUp(Clone)/Window";

	/// <summary>
	/// The store must be initialized before tests give coins or read balances, and the selection
	/// scene must exist before PlayLevel clicks its Game Button.
	/// </summary>
	void Boot() {
		Open("Bootstrap");
		Assert.True(RunUntil(() => GameObject.FindObjectOfType<GameModeSelectionSceneScript>() != null && SoomlaStore.Initialized, 10));
	}

	/// <summary>
	/// Saving the level as both current and last opened makes the Game Button start it; the wait
	/// checks the loaded map's id, so a level loaded under another id fails the test.
	/// </summary>
	void PlayLevel(string id) {
		GameSettings.settings.SaveGameProgress(new Progress { currentLevel = id, lastOpenedLevel = id });
		Do("click Root/Canvas/Game Button");
		Assert.True(RunUntil(() => LevelScript.levelMap != null && LevelScript.levelMap.levelID == id, 15));
	}

	static Dialog_Base Opened(DialogManager.DialogType type) {
		return DialogManager.GetOpenedDialog(type);
	}

	static string TextAt(string path) {
		// Throws if the object has no Text component, which fails the test at the wrong path.
		return Find(path).GetComponent<Text>().text;
	}

	[Fact]
	public void UnlockedBoostDraggedToSlotIsEquippedAndKeptAfterRestart() {
		Boot();
		PlayLevel("4");
		Assert.True(RunUntil(() => Opened(DialogManager.DialogType.BoostOpened) != null, 5));
		Assert.Equal("Огонь", TextAt("UI/Dialogs/Dialog_BoostOpened(Clone)/Window/Boost Name"));
		Do("click UI/Dialogs/Dialog_BoostOpened(Clone)/Window/Close Button");
		Assert.True(RunUntil(() => Opened(DialogManager.DialogType.Inventory) != null, 5));

		// The tutorial: the item's info offers a free level-up, then the item is dragged to a slot.
		Do("click " + FirstSlot + "/Inventory Item(Clone)");
		Assert.True(RunUntil(() => Opened(DialogManager.DialogType.BoostLevelUp) != null, 5));
		Assert.Equal("Free", TextAt(LevelUp + "/Level Up Button/Price"));
		Do("click " + LevelUp + "/Level Up Button", "click " + LevelUp + "/Close Button",
			"drag " + FirstSlot + "/Inventory Item(Clone) " + Inventory + "/Equipment Slot 0");
		Assert.NotNull(Find(Inventory + "/Equipment Slot 0/Inventory Item(Clone)"));
		Assert.Equal(0, InventoryScript.instance.GetEquipementSlot(Boost.Type.Fire));
		Assert.Equal(1, PlayerPrefs.GetInt("boost_tutorial_finished"));

		// Writes the prefs to disk before Restart so the restarted run reads the equipped slot and
		// the level from saved data.
		PlayerPrefs.Save();
		InventoryScript before = InventoryScript.instance;
		Restart();
		Boot();
		// A new InventoryScript shows the slot and level below were loaded again rather than kept
		// in the old object.
		Assert.NotSame(before, InventoryScript.instance);
		Assert.Equal(0, InventoryScript.instance.GetEquipementSlot(Boost.Type.Fire));
		// Level 2 shows the free level-up from the tutorial was saved along with the slot.
		Assert.Equal(2, InventoryScript.instance.GetBoost(Boost.Type.Fire).level);
	}

	/// <summary>The drag step of the tutorial, shown again after the boost's info was opened from
	/// its slot and closed, ends for good once the boost is dragged to a slot: no hand any more.</summary>
	[Fact]
	public void TutorialDragStepShownTwiceEndsWhenTheBoostIsEquipped() {
		Boot();
		PlayLevel("1");
		// Two level-ups make Fire draggable without playing level 4; with none,
		// LockedBoostCannotBeDraggedToASlot shows the drag is refused.
		InventoryScript.instance.LevelBoostUp(Boost.Type.Fire);
		InventoryScript.instance.LevelBoostUp(Boost.Type.Fire);
		Do("click UI/Game/Top Panel/Inventory Button");
		Assert.True(RunUntil(() => Opened(DialogManager.DialogType.Inventory) != null, 5));
		Assert.True(RunUntil(() => Find(Inventory + "/Tutorial Hand").activeInHierarchy, 5));
		Do("click " + FirstSlot + "/Background Icon");
		Assert.True(RunUntil(() => Opened(DialogManager.DialogType.BoostLevelUp) != null, 5));
		Do("click " + LevelUp + "/Close Button", "drag " + FirstSlot + "/Inventory Item(Clone) " + Inventory + "/Equipment Slot 0");
		Assert.Equal(1, PlayerPrefs.GetInt("boost_tutorial_finished"));
		// RunUntil must stay false for the whole limit, so a hand that reappears late still fails
		// the test.
		Assert.False(RunUntil(() => Find(Inventory + "/Tutorial Hand").activeInHierarchy, 15));
	}

	[Fact]
	public void LockedBoostCannotBeDraggedToASlot() {
		Boot();
		PlayLevel("1");
		Do("click UI/Game/Top Panel/Inventory Button");
		Assert.True(RunUntil(() => Opened(DialogManager.DialogType.Inventory) != null, 5));
		Do("drag " + FirstSlot + "/Inventory Item(Clone) " + Inventory + "/Equipment Slot 0");
		// Null means Fire sits in no equipment slot; the item also stays in its inventory slot.
		Assert.Null(InventoryScript.instance.GetEquipementSlot(Boost.Type.Fire));
		Assert.NotNull(Find(FirstSlot + "/Inventory Item(Clone)"));
	}

	[Theory]
	[InlineData(100, true)]
	[InlineData(99, false)]
	public void LevelUpTakesCoinsOrAlertLeadsToShop(int coins, bool enough) {
		Boot();
		PlayLevel("0");
		InventoryScript.instance.LevelBoostUp(Boost.Type.Fire);
		PlayerPrefs.SetInt("boost_tutorial_finished", 1);
		// The balances checked below (0 after paying 100, 99 when refused) mean the starting
		// balance is 0, so 100 coins is exactly the price and 99 is one short.
		StoreInventory.GiveItem("currency_coins", coins);
		Do("click UI/Game/Top Panel/Inventory Button");
		Assert.True(RunUntil(() => Opened(DialogManager.DialogType.Inventory) != null, 5));
		Do("click " + FirstSlot + "/Info Button");
		Assert.True(RunUntil(() => Opened(DialogManager.DialogType.BoostLevelUp) != null, 5));
		Assert.Equal("100", TextAt(LevelUp + "/Level Up Button/Price"));

		// The wait gives the alert time to appear before FindObjectOfType looks for it.
		Do("click " + LevelUp + "/Level Up Button", "wait 0.5");
		Dialog_Alert alert = GameObject.FindObjectOfType<Dialog_Alert>();
		if (enough) {
			Assert.Null(alert);
			Assert.Equal(2, InventoryScript.instance.GetBoost(Boost.Type.Fire).level);
			Assert.Equal(0, StoreInventory.GetItemBalance("currency_coins"));
			// After the level-up the dialog shows the next price: 100 at level 1 becomes 200 at
			// level 2.
			Assert.Equal("200", TextAt(LevelUp + "/Level Up Button/Price"));
		} else {
			Assert.Equal("Не хватает монет", alert.title.text);
			// The alert's action button leads to the shop; the level and coins stay unchanged.
			Do("click UI/Dialogs/Dialog_Alert(Clone)/Window/Action Button Simple");
			Assert.True(RunUntil(() => Opened(DialogManager.DialogType.Shop) != null, 5));
			Assert.Equal(1, InventoryScript.instance.GetBoost(Boost.Type.Fire).level);
			Assert.Equal(99, StoreInventory.GetItemBalance("currency_coins"));
		}
	}

	[Theory]
	[InlineData("4", Boost.Type.Fire, "Огонь")]
	[InlineData("8", Boost.Type.Ice, "Лёд")]
	[InlineData("14", Boost.Type.Coal, "Уголь")]
	[InlineData("20", Boost.Type.Shaman, "Шаман")]
	[InlineData("3", null, null)]
	public void UnlockDialogAtItsLevels(string level, Boost.Type? type, string name) {
		// Levels 4, 8, 14 and 20 each unlock one boost; level 3 unlocks none, so no dialog may
		// appear.
		Boot();
		// Levels past the built-in ones arrive as updated level files in persistent data.
		string levels = Path.Combine(data, "data", "levels");
		Directory.CreateDirectory(levels);
		string text = File.ReadAllText(Path.Combine(Root, "Assets", "Resources", "levels", "level_4.csv"));
		// Every case plays level 4's layout under another id, so only the id decides whether a
		// boost unlocks; data and Root come from GameTest.
		File.WriteAllText(Path.Combine(levels, "level_" + level + ".csv"), text.Replace("levelID=4", "levelID=" + level));
		PlayLevel(level);

		// For level 3 this waits out the whole limit before giving false.
		bool shown = RunUntil(() => Opened(DialogManager.DialogType.BoostOpened) != null, 3);
		Assert.Equal(type != null, shown);
		if (shown) {
			Assert.Equal(type, ((Dialog_BoostOpened)Opened(DialogManager.DialogType.BoostOpened)).openedBoost.type);
			Assert.Equal(name, TextAt("UI/Dialogs/Dialog_BoostOpened(Clone)/Window/Boost Name"));
			Do("click UI/Dialogs/Dialog_BoostOpened(Clone)/Window/Close Button");
			Assert.True(RunUntil(() => Opened(DialogManager.DialogType.Inventory) != null, 5));
			// Closing the unlock dialog leaves the boost unlocked in the inventory.
			Assert.False(InventoryScript.instance.GetBoost(type.Value).locked);
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void EquippedFireBoostShootsWithItsAnimation(bool equipped) {
		Boot();
		// One level-up makes Fire usable, and the tutorial flag skips the boost tutorial so the
		// level starts straight away.
		InventoryScript.instance.LevelBoostUp(Boost.Type.Fire);
		if (equipped) {
			InventoryScript.instance.EquipBoost(Boost.Type.Fire, 0);
		}
		PlayerPrefs.SetInt("boost_tutorial_finished", 1);
		PlayLevel("4");
		// The tap and the wait for the tutorial text bring the level to where a swipe shoots.
		Do("wait 1", "tap");
		Assert.True(RunUntil(() => Find("UI/Game/Tutorial/Text").activeInHierarchy, 5));
		Do("swipe up-right");

		Transform panel = Find("UI/Game/Boost Animation Panel/Background/Panel").transform;
		// Only an equipped boost fires with the shot, showing its animation panel with one child
		// and setting triggered.
		Assert.Equal(equipped, panel.gameObject.activeInHierarchy);
		Assert.Equal(equipped ? 1 : 0, panel.childCount);
		Assert.Equal(equipped, InventoryScript.instance.GetBoost(Boost.Type.Fire).triggered);
	}
}
