// Scenes of the start: Bootstrap, Preloader (persistent singletons and mode selection), Transition,
// and the small scenes MonsterTest, LevelFailed and MainSceneLoader.
using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// Each scene is registered by name with its builder; the builder runs when the engine loads
	/// that name, not here.
	/// </summary>
	static void RegisterBoot() {
		Engine.RegisterScene("Bootstrap", BuildBootstrap);
		Engine.RegisterScene("Preloader", BuildPreloader);
		Engine.RegisterScene("Transition", BuildTransition);
		Engine.RegisterScene("MonsterTest", BuildMonsterTest);
		Engine.RegisterScene("LevelFailed", BuildLevelFailed);
		Engine.RegisterScene("MainSceneLoader", BuildMainSceneLoader);
	}

	static void BuildBootstrap() {
		GameObject canvas = Canvas("Canvas", Go("Root"));
		Bootstrap b = canvas.AddComponent<Bootstrap>();
		b.progressText = Label("Progress Text", canvas, "0.00%");
		b.progressFiller = Img("Progress Filler", canvas);
		b.errorPanel = Inactive(UI("Error Panel", canvas)).GetComponent<RectTransform>();
	}

	static void BuildPreloader() {
		// The singletons are root objects: they keep themselves with DontDestroyOnLoad.
		ConfigManager config = Go("ConfigManager").AddComponent<ConfigManager>();
		// configUrl is read when the Preloader is built, not when it is registered, so it must be
		// set before the scene loads.
		config.absoluteConfigPath = configUrl;
		config.updateCheckingInterval = 600;

		InventoryScript inventory = Go("InventoryScript").AddComponent<InventoryScript>();
		inventory.smallIcons = Sprites("boost_small_", 4);
		inventory.bigIcons = Sprites("boost_big_", 4);
		inventory.lockedBoostIcon = Spr("boost_locked");
		inventory.animations = new GameObject[4];
		// Four boosts: the two icon arrays and this one hold one entry each, indexed like
		// Boost.Type; an index with no Boost.Type member puts the number in the name.
		for (int i = 0; i < 4; i++) {
			inventory.animations[i] = BoostAnimationPrefab("Boost Animation " + (Boost.Type)i);
		}

		Localizer localizer = Go("Localizer").AddComponent<Localizer>();
		// Resources.Load returns null when there is no TextAsset named lang, and the cast passes
		// that null on.
		localizer.langFile = (TextAsset)Resources.Load("lang", typeof(TextAsset));

		GameObject root = Go("Root");
		UICamera(root);
		GameObject canvas = Canvas("Canvas", root);
		GameModeSelectionSceneScript modes = canvas.AddComponent<GameModeSelectionSceneScript>();
		Btn("Game Button", canvas, modes.RunGame, "mode_game");
		Btn("Editor Button", canvas, modes.RunEditor, "mode_editor");
	}

	static void BuildTransition() {
		// Not named "Root": the transition removes the previous scene's Root and then itself.
		GameObject transition = Go("Transition");
		GameObject canvas = Canvas("Canvas", transition);
		Fader fader = Img("Fader", canvas).gameObject.AddComponent<Fader>();
		// Both colours are black; only alpha changes, from 0 unfaded to 1 faded.
		fader.unfadedColor = new Color(0f, 0f, 0f, 0f);
		fader.fadedColor = new Color(0f, 0f, 0f, 1f);
		fader.speed = 4f;
		ScenesTransitionScript script = transition.AddComponent<ScenesTransitionScript>();
		script.fader = fader;
		script.loader = Anim("Loader", canvas);
	}

	static void BuildMonsterTest() {
		GameObject root = Go("Root");
		MonsterTest test = Go("MonsterTest", root).AddComponent<MonsterTest>();
		GameObject monster = Object.Instantiate(MonsterPrefab()) as GameObject;
		// false keeps the prefab's local position, rotation and scale under Root.
		monster.transform.SetParent(root.transform, false);
		test.monster = monster.GetComponent<Monster>();
	}

	static void BuildLevelFailed() {
		GameObject root = Go("Root");
		Go("LevelFailed", root).AddComponent<LevelFailedSceneScript>();
	}

	static void BuildMainSceneLoader() {
		GameObject canvas = Canvas("Canvas", Go("Root"));
		MainSceneLoader loader = canvas.AddComponent<MainSceneLoader>();
		loader.SceneBundleURL = "file://" + System.IO.Path.Combine(Application.streamingAssetsPath, "Android/scene/level");
		loader.txt = Label("Text", canvas);
	}
}
