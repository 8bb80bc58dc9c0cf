// The Level scene (and its level-editor-mode variant) with every prefab LevelScript instantiates.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// Set once the editor-mode variant was opened: as in a Unity build whose Level scene has
	/// levelEditorMode ticked, later "Level" loads (its Reload button) stay in editor mode.
	/// </summary>
	static bool levelEditorModeBuild;

	static void RegisterLevel() {
		// The flag is read on every load, so once LevelEditorMode has been opened, each Level load
		// builds the editor variant.
		Engine.RegisterScene("Level", () => BuildLevel(levelEditorModeBuild));
		Engine.RegisterScene("LevelEditorMode", () => {
			// It is set before building, so a later Level load sees it.
			levelEditorModeBuild = true;
			BuildLevel(true);
		});
	}

	static void BuildLevel(bool editorMode) {
		GameObject root = Go("Root");
		Go("Floor", root);
		Go("Constructions", root);
		GameObject levelObject = Go("Level", root);
		levelObject.tag = "Level";
		Go("Env", levelObject);
		Go("GestureRecognizer", levelObject).AddComponent<GestureRecognizer>();
		LevelScript level = levelObject.AddComponent<LevelScript>();
		level.levelEditorMode = editorMode;
		// Prefabs are built before the scene objects that follow, outside any other prefab's
		// builder.
		LevelPrefabs(level);

		UICamera(root);
		GameObject pending = Go("Pending Direction Arrow", root);
		Fx("FX", pending);
		level.pendingDirectionArrow = pending;

		GameObject ui = Go("UI", root);
		GameObject game = Canvas("Game", ui);
		GameObject top = UI("Top Panel", game);
		// This button, the alternative top panel's Home button and the Levels debug button all
		// call ShowLevelsPanel.
		level.topPanelHomeButton = Btn("Home Button", top, level.ShowLevelsPanel);
		Btn("Pause Button", top, level.PauseGame);
		Btn("Inventory Button", top, level.ShowInventory);
		level.levelNumberLabel = Label("Level Number", top);

		GameObject progress = UI("Progress Panel", game);
		GameUI.ProgressPanelScript bar = progress.AddComponent<GameUI.ProgressPanelScript>();
		bar.fillImage = Img("Fill", progress);
		bar.totemIconPrefab = UIPrefab("Totem Icon", typeof(Image));
		bar.inactiveTotemSprite = Spr("totem_inactive");
		bar.activeTotemSprite = Spr("totem_active");
		bar.purchasedTotemSprite = Spr("totem_purchased");
		level.progressPanel = bar;
		GameObject bosses = UI("Killed Bosses Panel", game);
		Label("Counter", bosses, "0/0");
		level.killedBossesProgressPanel = bosses;

		GameObject boostPanel = UI("Boost Animation Panel", game);
		BoostApplicationPanelScript boostScript = boostPanel.AddComponent<BoostApplicationPanelScript>();
		level.boostAnimationPanel = boostScript;
		boostScript.backgroundAnimator = Anim("Background", boostPanel);
		// The Panel child is added before the animator's object is deactivated, and it is hidden
		// with its parent.
		UI("Panel", boostScript.backgroundAnimator.gameObject);
		boostScript.backgroundAnimator.gameObject.SetActive(false);
		boostScript.stripeImage = Inactive(Img("Stripe", boostPanel).gameObject).GetComponent<Image>();
		boostScript.elixirAnimation = BoostAnimationPrefab("Elixir Animation");
		Img("BoostAppliedIcon", game);
		// Its own canvas, not under Game (the dialogs' MainGameUI): the monster finds it with
		// FindObjectOfType, which misses it while a dialog hides the game UI (Home from pause).
		GameObject waves = UI("Monster Appearance Waves", Canvas("Waves", ui));
		waves.AddComponent<GameUI.MonsterAppearanceWavesScript>().waves = Inactive(Img("Waves", waves).gameObject);

		GameObject tutorial = UI("Tutorial", game);
		level.tutorial = tutorial.AddComponent<Tutorial>();
		level.tutorial.label = Inactive(Label("Text", tutorial).gameObject).GetComponent<Text>();
		level.tutorial.swipeHand = Inactive(UI("Swipe Hand", tutorial));
		level.tutorial.tapHand = Inactive(UI("Tap Hand", tutorial));

		// Dialogs live under their own canvas; the alternative top panel shows above them.
		GameObject dialogs = Canvas("Dialogs", ui);
		GameObject altTop = Inactive(UI("Alternative Top Panel", dialogs));
		level.alternativeTopPanelHomeButton = Btn("Home Button", altTop, level.ShowLevelsPanel);
		level.alternativeTopPanelCrystalIcon = Img("Crystal Icon", altTop);
		DialogManager dm = dialogs.AddComponent<DialogManager>();
		// Only the Game canvas is MainGameUI; the Waves, Dialogs and debug canvases are separate
		// from it.
		dm.MainGameUI = game;
		dm.topPanel = altTop;
		dm.clearUICamera = false;

		// Both debug canvases are built in every mode; only levelEditorMode tells the modes apart.
		GameObject editorCanvas = Canvas("EditorModeDebugCanvas", ui);
		level.levelUrlInput = UI("Level Url", editorCanvas, typeof(InputField)).GetComponent<InputField>();
		level.errorsText = Label("Errors", editorCanvas);
		Btn("Reload Button", editorCanvas, level.ReloadLevel);
		Btn("Levels Button", Canvas("NormalModeDebugCanvas", ui), level.ShowLevelsPanel);
	}

	static void LevelPrefabs(LevelScript l) {
		// Prefabs that other prefabs refer to are built first: prefab builders do not nest.
		GameObject fireball = FireballPrefab();
		GameObject parts = FxPrefab("Bamboo Parts");
		GameObject dust = FxPrefab("Bamboo Dust");
		GameObject bushFire = FxPrefab("Bush Fire");
		// This is built here because the Main Boss prefab below refers to it.
		GameObject plop = Prefab("Plop Birth FX", go => {
			go.AddComponent<ParticleSystem>();
			go.AddComponent<Animator>();
			Fx("plop_drop", go);
		});
		l.tilePrefabWood = TilePrefab("Tile Wood");
		l.tilePrefabWoodCorner = TilePrefab("Tile Wood Corner");
		l.tilePrefabBamboo = TilePrefab("Tile Bamboo");
		l.tilePrefabBambooCorner = TilePrefab("Tile Bamboo Corner");
		l.tilePrefabRiff = TilePrefab("Tile Riff");
		l.magicPlatformPrefab = Prefab("Magic Platform", go => {
			go.AddComponent<Tile>();
			go.AddComponent<Mover>().speed = 1f;
		});

		l.playerPrefab = Prefab("Player", go => {
			go.tag = "Player";
			go.AddComponent<Animator>();
			// Centre y 0.5 with height 1 spans y 0 to 1, so the box stands on the object's origin.
			Box(go, new Vector3(0f, 0.5f, 0f), new Vector3(0.3f, 1f, 0.3f));
			Player player = go.AddComponent<Player>();
			player.fireballPrefab = fireball;
			player.speed = 2f;
			Go("Model", go, typeof(MeshRenderer));
		});
		l.monsterPrefab = MonsterPrefab();
		// The boss gets its own three effect prefabs; MonsterPrefab builds a separate set for the
		// ordinary monster.
		GameObject[] bossFx = MonsterFx();
		// The boss shares MonsterParts with the ordinary monster but gets none of its speed and
		// distance settings.
		l.monsterBossPrefab = Prefab("Monster Boss", go => MonsterParts(go, go.AddComponent<MonsterBoss>(), bossFx));
		l.bossPrefab = Prefab("Main Boss", go => {
			MainBoss b = go.AddComponent<MainBoss>();
			b.handJoint = Go("Hand Joint", go).transform;
			b.handAnimator = Go("Hand", go, typeof(Animator)).GetComponent<Animator>();
			b.plopBirthFXPrefab = plop;
		});
		l.hiddenMonsterIndicator = UIPrefab("Hidden Monster Indicator", typeof(Image), typeof(HiddenMosterIndicator));
		l.mainCameraPrefab = Prefab("Main Camera", go => {
			go.AddComponent<Camera>().fieldOfView = 50f;
			// The Animator starts disabled and does not animate until something enables it.
			go.AddComponent<Animator>().enabled = false;
			go.AddComponent<Shaker>();
			SuperCoolCamera c = go.AddComponent<SuperCoolCamera>();
			c.switchingDuration = 1f;
			c.distanceInBackMode = 5f;
			c.pathPercentage = 0.5f;
			go.transform.position = new Vector3(0f, 10f, -10f);
		});
		l.waterBasePrefab = Prefab("Water", go => go.AddComponent<MeshRenderer>());
		l.waterWavesPrefab = Prefab("Water Waves", null);
		l.bossLevelSkyboxMaterial = new Material(Shader.Find("Skybox"));

		l.exitPrefab = Prefab("Exit", go => {
			go.AddComponent<MapObject>();
			Fx("Exit FX", go);
		});
		l.savePointTotem1Prefab = Prefab("Totem", go => {
			TotemScript t = go.AddComponent<TotemScript>();
			Box(go, new Vector3(0f, 0.5f, 0f), new Vector3(0.4f, 1f, 0.4f));
			// Fire starts inactive, and its FX child is hidden with it.
			t.fire = Inactive(Go("Fire", go));
			Fx("Fire FX", t.fire);
		});
		l.coinPrefab = Prefab("Coin", go => {
			go.tag = "Coin";
			go.AddComponent<MapObject>();
			go.AddComponent<Mover>().speed = 2.5f;
			Box(go, new Vector3(0f, 0.5f, 0f), new Vector3(0.4f, 0.6f, 0.4f));
			Go("Shadow", go);
		});
		l.spikesPrefab = Prefab("Spikes", go => {
			go.AddComponent<SpikesScript>();
			Box(go, new Vector3(0f, 0.2f, 0f), new Vector3(0.4f, 0.4f, 0.4f));
		});
		l.bambooPrefab = Prefab("Bamboo", go => {
			BambooObstacle b = go.AddComponent<BambooObstacle>();
			Box(go, new Vector3(0f, 0.5f, 0f), new Vector3(0.4f, 1f, 0.4f));
			b.bamboo = Go("Bamboo", go);
			b.explosurePartsPrefab = parts;
			b.explosureDustPrefab = dust;
		});
		l.bambooInBushPrefab = Prefab("Bamboo In Bush", go => {
			BambooInBushObstacle b = go.AddComponent<BambooInBushObstacle>();
			Box(go, new Vector3(0f, 0.5f, 0f), new Vector3(0.4f, 1f, 0.4f));
			b.bamboo = Go("Bamboo", go);
			b.bush = Go("Bush", go);
			b.explosurePartsPrefab = parts;
			b.explosureDustPrefab = dust;
			b.bushFirePrefab = bushFire;
		});
		l.archPrefab = Prefab("Arch", go => {
			go.AddComponent<Arch>();
			Box(go, new Vector3(0f, 0.8f, 0f), new Vector3(0.4f, 0.6f, 0.4f));
		});
		l.archInBushPrefab = Prefab("Arch In Bush", go => {
			ArcInBush a = go.AddComponent<ArcInBush>();
			a.bush = Go("Bush", go);
			// There are two colliders: the bush one on the Bush child spans y 0 to 1, and the arch
			// one on the root spans y 0.5 to 1.1.
			a.bushCollider = Box(a.bush, new Vector3(0f, 0.5f, 0f), new Vector3(0.4f, 1f, 0.4f));
			a.archCollider = Box(go, new Vector3(0f, 0.8f, 0f), new Vector3(0.4f, 0.6f, 0.4f));
			a.bushFirePrefab = bushFire;
		});
		l.doorPrefab = Prefab("Door", go => {
			GameObject door = Go("Door", go);
			// The DoorScript and its box sit on the child, not on the prefab root.
			door.AddComponent<DoorScript>();
			Box(door, new Vector3(0f, 0.5f, 0f), new Vector3(0.4f, 1f, 0.4f));
		});
		l.doorOpeningButtonPrefab = DoorButtonPrefab("Door Opening Button", DoorButtonScript.Action.Open);
		l.doorClosingButtonPrefab = DoorButtonPrefab("Door Closing Button", DoorButtonScript.Action.Close);
		l.puddlePrefab = Prefab("Puddle", go => {
			go.tag = "Puddle";
			go.AddComponent<Puddle>();
			Box(go, new Vector3(0f, 0.2f, 0f), new Vector3(0.6f, 0.4f, 0.6f));
		});
		l.stairwayPrefab = Prefab("Stairway", go => {
			// Faces +x: the lower step on its own cell, the upper step one cell on, a floor up.
			Stairway s = go.AddComponent<Stairway>();
			s.lowerStep = Go("Lower Step", go).transform;
			s.upperStep = Go("Upper Step", go).transform;
			// The upper step is 1 unit along x and 2.7 up from the lower step.
			s.upperStep.localPosition = new Vector3(1f, 2.7f, 0f);
			foreach (Transform step in new Transform[] { s.lowerStep, s.upperStep }) {
				// Both steps share the tag and the same 0.3 by 0.6 by 0.3 box.
				step.gameObject.tag = "StairwayStep";
				Box(step.gameObject, new Vector3(0f, 0.3f, 0f), new Vector3(0.3f, 0.6f, 0.3f));
			}
		});
		l.stormPrefab = Prefab("Storm", go => go.AddComponent<StormScript>());
		l.holePrefab = Blank("Hole");
		l.rocksEntrancePrefab = Blank("Rocks Entrance");
		l.palmPrefab = Blank("Palm");
		l.palm2Prefab = Blank("Palm 2");
		l.palm3Prefab = Blank("Palm 3");
		l.alligatorPrefab = Blank("Alligator");
		l.statuePrefab = Blank("Statue");
		l.jungleHeadPrefab = Blank("Jungle Head");
		l.archDecorPrefab = Blank("Arch Decor");
		l.lilyPrefab = Blank("Lily");
		l.stonePrefab = Blank("Stone");
		l.fishRedPrefab = Blank("Fish Red");
		l.fishBluePrefab = Blank("Fish Blue");
		l.fishYellowPrefab = Blank("Fish Yellow");
		l.rockCornerPrefab = Blank("Rock Corner");
		l.rockEndPrefab = Blank("Rock End");
		l.rock_1Prefab = Blank("Rock 1");
		l.rock_2Prefab = Blank("Rock 2");
	}

	static GameObject Blank(string name) {
		return Prefab(name, go => Go("Mesh", go));
	}

	static GameObject TilePrefab(string name) {
		return Prefab(name, go => {
			go.AddComponent<Tile>();
			Go("Mesh", go);
			Go("Shadow", go);
		});
	}

	static GameObject FxPrefab(string name) {
		return Prefab(name, go => go.AddComponent<ParticleSystem>());
	}

	static GameObject DoorButtonPrefab(string name, DoorButtonScript.Action action) {
		return Prefab(name, go => {
			DoorButtonScript b = go.AddComponent<DoorButtonScript>();
			b.action = action;
			b.button = Go("Button", go);
			// The button child is raised 0.1 above the prefab's origin.
			b.button.transform.localPosition = new Vector3(0f, 0.1f, 0f);
			Box(go, new Vector3(0f, 0.3f, 0f), new Vector3(0.4f, 0.6f, 0.4f));
		});
	}

	static GameObject FireballPrefab() {
		return Prefab("Fireball", go => {
			Fireball f = go.AddComponent<Fireball>();
			f.ttl = 2f;
			f.speed = 8f;
			Box(go, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));
			// The prefab root sits at y 0.5, the centre height of the 1-unit-tall boxes.
			go.transform.position = new Vector3(0f, 0.5f, 0f);
		});
	}

	/// <summary>The unfreeze, birth and death effects of a monster, built before it.</summary>
	static GameObject[] MonsterFx() {
		return new GameObject[] { FxPrefab("Unfreeze FX"), FxPrefab("Birth FX"), FxPrefab("Death FX") };
	}

	static GameObject MonsterPrefab() {
		// The effects are built before the monster prefab, outside its builder; each call builds a
		// new set.
		GameObject[] fx = MonsterFx();
		return Prefab("Monster", go => {
			Monster m = go.AddComponent<Monster>();
			MonsterParts(go, m, fx);
			m.distanceToKeep = 3;
			m.jumpTriggerDistance = 0.7f;
			m.slideTriggerDistance = 0.7f;
			m.speed_1_modifier = 1f;
			m.speed_2_modifier = 1.2f;
			// This effect is a child of the monster, not a prefab.
			m.fireballHitFX = Fx("Fireball Hit FX", go);
		});
	}

	static void MonsterParts(GameObject go, MonsterBase m, GameObject[] fx) {
		// Backward fireballs hit only objects tagged Monster.
		go.tag = "Monster";
		go.AddComponent<Animator>();
		Box(go, new Vector3(0f, 0.5f, 0f), new Vector3(0.4f, 1f, 0.4f));
		Go("Small Model", go, typeof(MeshRenderer));
		// This child must be added before the BodyTexture calls, which find it by name; without it
		// Find returns null and GetComponent throws.
		Go("polySurface17", go, typeof(MeshRenderer));
		// Blinking (grown) and freezing swap the body's material for an animated one.
		m.blinkingAnimatedTexture = BodyTexture("Blinking", go);
		m.monsterFreezeAnimatedTexture = BodyTexture("Freeze", go);
		m.unfreezeFXPrefab = fx[0];
		m.birthFXPrefab = fx[1];
		m.deathFXPrefab = fx[2];
	}

	static AnimatedTexture BodyTexture(string name, GameObject monster) {
		AnimatedTexture t = Go(name, monster).AddComponent<AnimatedTexture>();
		t.animatedTextureRenderer = monster.transform.Find("polySurface17").GetComponent<Renderer>();
		// The shader is looked up by the same name as the child, Blinking or Freeze.
		t.animatedTextureMaterial = new Material(Shader.Find(name));
		t.repeat = true;
		return t;
	}

	/// <summary>A boost or elixir animation shown by the boost application panel.</summary>
	static GameObject BoostAnimationPrefab(string name) {
		// The frames are named after the prefab, so Elixir Animation gets Elixir Animation0 to
		// Elixir Animation3.
		return Frames(UIPrefab(name, typeof(Image), typeof(PNGAnimator)).GetComponent<PNGAnimator>()).gameObject;
	}
}
