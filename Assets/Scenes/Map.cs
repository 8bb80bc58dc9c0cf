// The Map (level selection) scene, also registered as "LevelSelectionScene", and the level editor scene.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	static void RegisterMap() {
		// The Map scene always gets a new Root of its own.
		Engine.RegisterScene("Map", () => BuildMap(Go("Root")));
		// Loaded additively over the Level (its home button): the map joins the Level's Root, so
		// the next scene switch, which destroys "Root", removes both.
		Engine.RegisterScene("LevelSelectionScene", () => BuildMap(GameObject.Find("Root") ?? Go("Root")));
	}

	static void BuildMap(GameObject root) {
		UICamera(root);
		GameObject beam = Prefab("Laser Beam", go => go.AddComponent<LineRenderer>());
		GameObject canvas = Canvas("Map", root);
		map.MapSceneScript script = canvas.AddComponent<map.MapSceneScript>();
		script.laserBeamPrefab = beam;
		script.elixirIcon = Spr("elixir");
		GameObject scroll = UI("Scroll", canvas, typeof(ScrollRect));
		script.scroller = scroll.GetComponent<ScrollRect>();
		GameObject contents = UI("Contents", scroll);
		// The scroller moves Contents, which holds the laser beams and the five level entries.
		script.scroller.content = contents.GetComponent<RectTransform>();
		script.laserBeamsContainer = UI("Laser Beams", contents).GetComponent<RectTransform>();
		for (int i = 0; i < 5; i++) {
			string id = i.ToString();
			GameObject entry = UI("Level " + id, contents);
			// 1000 apart: a level beyond half the screen width (level 1 on) makes the map scroll to it.
			entry.GetComponent<RectTransform>().anchoredPosition = new Vector2(1000f * i, 0f);
			map.LevelEntryPoint point;
			// Only level 3 is a boss entry; the other four get the totem crystal animations.
			if (id == "3") {
				point = entry.AddComponent<map.LevelEntryPointBoss>();
			} else {
				map.LevelEntryPointTotem totem = entry.AddComponent<map.LevelEntryPointTotem>();
				totem.crystal = Anim("Crystal", entry).GetComponent<RectTransform>();
				totem.crystalAura = Anim("Crystal Aura", entry).GetComponent<RectTransform>();
				point = totem;
			}
			// Each ID is the index as a string, 0 to 4.
			point.levelID = id;
			point.levelButton = Btn("Level Button", entry);
			point.eyes = Go("Eyes", entry);
			point.laserBeamStartPoint = UI("Beam Start", entry).GetComponent<RectTransform>();
			point.laserBeamFinishPoint = UI("Beam Finish", entry).GetComponent<RectTransform>();
		}
		Btn("Feedback Button", canvas, script.OnSendFeedbackButtonClick);

		GameObject dialogs = Canvas("Dialogs", root);
		DialogManager dm = dialogs.AddComponent<DialogManager>();
		// Unlike the Level's DialogManager, this one gets no MainGameUI.
		dm.topPanel = Inactive(UI("Top Panel", dialogs));
		dm.clearUICamera = false;
		// The DialogManager must exist before these buttons, because binding a method of a null
		// reference throws.
		Btn("Shop Button", canvas, dm.OpenShop);
		Btn("Inventory Button", canvas, dm.OpenInventory);
	}

	static void RegisterEditor() {
		Engine.RegisterScene("LevelEditorScene", BuildEditor);
	}

	static void BuildEditor() {
		GameObject root = Go("Root");
		UICamera(root);
		GameObject editor = Go("LevelEditor", root);
		GameObject canvas = Canvas("Canvas", editor);
		LevelEditorUI ui = editor.AddComponent<LevelEditorUI>();
		ui.propertiesEditor = Inactive(UI("Properties Editor", canvas));
		ui.scaleSliderRef = UI("Scale Slider", ui.propertiesEditor, typeof(Slider)).GetComponent<Slider>();
		ui.scaleSliderRef.minValue = 0.1f;
		ui.scaleSliderRef.maxValue = 3f;
		GameObject alert = Inactive(UI("Alert Window", canvas));
		Label("Error", alert);
		Btn("Button", alert);
		ui.alertWindow = alert.GetComponent<RectTransform>();
		GameObject input = Inactive(UI("Input Window", canvas));
		Label("Message", input);
		UI("InputField", input, typeof(InputField));
		Btn("OK Button", input);
		Btn("Cancel Button", input);
		ui.inputWindow = input.GetComponent<RectTransform>();
		ui.levelIdLabel = Label("Level Id", canvas);
		ui.tilesCounter = Label("Tiles Counter", canvas);
		LevelEditor controller = editor.AddComponent<LevelEditor>();
		controller.itemsContainer = Go("Items", editor).transform;
		Btn("Load Button", canvas, controller.AskForLevel);
		Btn("Run Button", canvas, controller.RunLevel);
		// The slider is wired only here, after the LevelEditor is added, because the slider is
		// created before it.
		ui.scaleSliderRef.onValueChanged.AddPersistentListener(controller.OnScaleSliderChanged);
	}
}
