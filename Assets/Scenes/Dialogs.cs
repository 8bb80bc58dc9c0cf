// The thirteen dialog prefabs that DialogManager loads from the "prefabs/dialogs" bundle.
using System;
using UnityEngine;
using UnityEngine.UI;
using dialogs;

public static partial class Scenes {
	/// <summary>
	/// Each dialog becomes an asset of the prefabs/dialogs bundle under its own name, and a load
	/// asks for it by that name.
	/// </summary>
	static void RegisterDialogs() {
		Dialog<Dialog_LevelCleared>("Dialog_LevelCleared", (d, w) => {
			Label("Title", w, "", "dialog_level_cleared_title");
			Label("Reward Label", w);
			GameObject buttons = UI("Buttons", w);
			Btn("Next", buttons, d.OnNextLevelButton, "btn_next");
			Btn("Restart", buttons, d.OnRestartLevelButton, "btn_replay");
		});
		Dialog<Dialog_LevelFailed>("Dialog_LevelFailed", (d, w) => {
			Label("Title", w, "", "dialog_level_failed_title");
			d.totemSelectedEvent = new Dialog_LevelFailed.TotemSelectedEvent();
			GameObject bar = UI("Progress Bar", w);
			d.progressFillerImageRef = Img("Filler", bar);
			// Indices follow the names array in the step below: 0 purchased small, 1 purchased
			// large, 2 active small, 3 active large.
			d.purchasedTotemSmallButtonPrefab = totemButtons[0];
			d.purchasedTotemLargeButtonPrefab = totemButtons[1];
			d.activeTotemSmallButtonPrefab = totemButtons[2];
			d.activeTotemLargeButtonPrefab = totemButtons[3];
			GameObject elixir = UI("Elixir Panel", w);
			d.elixirPanelRef = elixir.transform;
			d.elixirToggleRef = UI("Elixir Toggle", elixir, typeof(Toggle)).GetComponent<Toggle>();
			d.helpingTextRef = Label("Helping Text", w);
			d.helpingImageRef = Img("Helping Image", w).GetComponent<RectTransform>();
		}, () => {
			// This step builds the totem button prefabs before the dialog's own prefab, since
			// prefab builders do not nest; totemButtons hands them over.
			string[] names = { "Purchased Totem Small", "Purchased Totem Large", "Active Totem Small", "Active Totem Large" };
			totemButtons = Array.ConvertAll(names, n => UIPrefab(n, typeof(Button)).GetComponent<Button>());
		});
		Dialog<Dialog_LevelWithBossesFailed>("Dialog_LevelWithBossesFailed", (d, w) => {
			d.killedMostersCounterLabelRef = Label("Counter", w);
			d.killedMostersFillerImageRef = Img("Filler", w);
			Btn("Restart", w, d.OnRestartLevelButton, "btn_replay");
		});
		Dialog<Dialog_PausedGame>("Dialog_PausedGame", (d, w) => {
			Label("Title", w, "", "dialog_paused_title");
			Btn("Play Button", w, d.OnPlayButton, "btn_resume");
			d.homeButton = Btn("Home Button", w, d.OnHomeButton, "btn_home");
		});
		Dialog<Dialog_CountDown>("Dialog_CountDown", (d, w) => {
			Label("Counter", w, "3");
		});
		Dialog<Dialog_Inventory>("Dialog_Inventory", (d, w) => {
			Label("Title", w, "", "dialog_inventory_title");
			// Both are set by this dialog's step below, which runs just before this builder.
			d.inventoryItemPrefab = pendingItem;
			d.inventoryItemSlotPrefab = pendingSlot;
			d.slots = UI("Slots", w);
			UI("Row 1", d.slots);
			UI("Row 2", d.slots);
			// Three slots: each slot's areaID equals its index in equipementSlots, 0 to 2.
			d.equipementSlots = new RectTransform[3];
			for (int i = 0; i < 3; i++) {
				GameObject slot = UI("Equipment Slot " + i, w);
				Dropable drop = slot.AddComponent<Dropable>();
				drop.areaID = i;
				// A boost dropped on an equipped one takes its place; the other goes back to the tray.
				drop.allowReplacement = true;
				// These listeners are persistent like the button listeners, so the prefab keeps
				// this wiring.
				drop.onDragableItemDropped.AddPersistentListener(d.OnDragableItemDrop);
				drop.onDragableItemRemoved.AddPersistentListener(d.OnDragableItemRemoved);
				d.equipementSlots[i] = slot.GetComponent<RectTransform>();
			}
			// The blocker and the tutorial parts start inactive.
			d.raycastBlocker = Inactive(UI("Raycast Blocker", w)).AddComponent<RaycastBlocker>();
			d.tutorialPointer = Inactive(Img("Tutorial Pointer", w).gameObject).GetComponent<RectTransform>();
			d.tutorialHand = Inactive(Img("Tutorial Hand", w).gameObject).GetComponent<RectTransform>();
			d.tutorialFireIcon = Inactive(Img("Tutorial Fire Icon", w).gameObject).GetComponent<Image>();
			Btn("Shop Button", w, d.OnShopButtonClick);
			Btn("Close Button", w, d.Close);
		}, () => {
			pendingSlot = Prefab("Inventory Item Slot", go => {
				go.AddComponent<RectTransform>();
				InventoryItemTraySlot s = go.AddComponent<InventoryItemTraySlot>();
				s.backgroundIcon = Img("Background Icon", go);
				s.backgroundIcon.gameObject.AddComponent<Button>();
				s.boostInfoButton = Btn("Info Button", go);
			});
			pendingItem = UIPrefab("Inventory Item", typeof(Image), typeof(Button), typeof(CanvasGroup), typeof(Dragable), typeof(InventoryItem));
		});
		Dialog<Dialog_BoostLevelUp>("Dialog_BoostLevelUp", (d, w) => {
			Label("Title", w, "", "dialog_boost_level_up_title");
			d.boostNameLabel = Label("Boost Name", w);
			d.boostDescriptionText = Label("Boost Description", w);
			d.boostIcon = Img("Boost Icon", w);
			d.filler = Img("Filler", w);
			d.buttonLevelUp = Btn("Level Up Button", w, d.OnLevelUpButtonClick);
			// Both sit beside the button's own Text child.
			Label("Disabled", d.buttonLevelUp.gameObject);
			Label("Price", d.buttonLevelUp.gameObject);
			d.buttonCloseDialog = Btn("Close Button", w, d.Close);
			d.raycastBlocker = Inactive(UI("Raycast Blocker", w)).AddComponent<RaycastBlocker>();
			d.tutorialPointer = Inactive(Img("Tutorial Pointer", w).gameObject).GetComponent<RectTransform>();
		});
		Dialog<Dialog_Shop>("Dialog_Shop", (d, w) => {
			Label("Header", w, "", "dialog_shop_title");
			d.coinsSmallPackCountLabel = Label("Coins Small Count", w);
			d.coinsMediumPackCountLabel = Label("Coins Medium Count", w);
			d.coinsLargePackCountLabel = Label("Coins Large Count", w);
			d.coinsSmallPackPurchaseButton = Btn("Coins Small Button", w);
			d.coinsMediumPackPurchaseButton = Btn("Coins Medium Button", w);
			d.coinsLargePackPurchaseButton = Btn("Coins Large Button", w);
			d.crystalsSmallPackCountLabel = Label("Crystals Small Count", w);
			d.crystalsMediumPackCountLabel = Label("Crystals Medium Count", w);
			d.crystalsLargePackCountLabel = Label("Crystals Large Count", w);
			d.crystalsSmallPackPurchaseButton = Btn("Crystals Small Button", w);
			d.crystalsMediumPackPurchaseButton = Btn("Crystals Medium Button", w);
			d.crystalsLargePackPurchaseButton = Btn("Crystals Large Button", w);
			Btn("Close Button", w, d.OnCloseButtonClick);
		});
		Dialog<Dialog_PurchaseResult>("Dialog_PurchaseResult", (d, w) => {
			Label("Title", w, "", "dialog_purchase_result_title");
			d.smallCoinsPackSprite = Spr("small_coins");
			d.mediumCoinsPackSprite = Spr("medium_coins");
			d.largeCoinsPackSprite = Spr("large_coins");
			d.smallCrystalsPackSprite = Spr("small_crystals");
			d.mediumCrystalsPackSprite = Spr("medium_crystals");
			d.largeCrystalsPackSprite = Spr("large_crystals");
			d.itemIconRef = Img("Item Icon", w);
			d.countLabelRef = Label("Count", w);
			Btn("Close Button", w, d.OnCloseButtonClick, "btn_ok");
		});
		Dialog<Dialog_BoostOpened>("Dialog_BoostOpened", (d, w) => {
			Label("Title", w, "", "dialog_boost_opened_title");
			d.iconRef = Img("Icon", w);
			d.boostNameLabelRef = Label("Boost Name", w);
			Btn("Close Button", w, d.OnCloseButtonClick, "btn_ok");
		});
		Dialog<Dialog_ElixirFound>("Dialog_ElixirFound", (d, w) => {
			Label("Title", w, "", "dialog_elixir_found_title");
			Anim("Idle Animation", w);
			Inactive(Anim("Drink Animation", w).gameObject);
			Btn("Drink Button", w, null, "btn_drink");
			Btn("Cancel Button", w, null, "btn_cancel");
		});
		Dialog<Dialog_Alert>("Dialog_Alert", (d, w) => {
			Label("Title", w);
			Label("Message", w);
			Btn("Close Button", w);
			// Only the two action buttons start hidden; Close and Icon stay active.
			Inactive(Btn("Action Button Simple", w).gameObject);
			Inactive(Btn("Action Button Coins", w).gameObject);
			Img("Icon", w);
		});
		Dialog<Dialog_Quit>("Dialog_Quit", (d, w) => {
			Label("Title", w, "", "dialog_quit_title");
			Btn("Continue Button", w, null, "btn_no");
			Btn("Quit Button", w, null, "btn_yes");
		});
	}

	/// <summary>
	/// These fields pass prefabs from a dialog's before step to its builder, and they hold whatever
	/// the last step that ran built.
	/// </summary>
	static GameObject pendingItem, pendingSlot;
	static Button[] totemButtons;

	/// <summary>Registers a dialog prefab: a full-screen dimmed RectTransform with the script and a "Window".</summary>
	static void Dialog<T>(string name, Action<T, GameObject> build, Action before = null) where T : Dialog_Base {
		// Nothing is built at registration: each time the engine asks for the asset, before runs
		// first and then the prefab is built.
		Engine.RegisterAsset("prefabs/dialogs", name, () => {
			if (before != null) {
				before();
			}
			return Prefab(name, go => {
				// The RectTransform goes on first so the root is a UI object before the Image and
				// the dialog script are added.
				go.AddComponent<RectTransform>();
				go.AddComponent<Image>();
				T dialog = go.AddComponent<T>();
				// The build callback fills the Window child; the root with its Image is the
				// full-screen dimmer.
				build(dialog, UI("Window", go));
			});
		});
	}
}
