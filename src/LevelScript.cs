/*
 * Builds and runs one playable level scene. It parses level text into a LevelMap, then creates the
 * floor tiles, constructions, water, player and camera, and adds either a chasing monster or waves
 * of bosses. After that it routes player events, gestures and dialogs for the rest of the run.
 * Start picks where the level text comes from and calls CreateLevelFromJSONText, whose Create
 * steps must run in order: constructions hide tiles created earlier, the water is sized from the
 * tiles, the camera needs the player, and progress needs both. The tiles, constructions and marks
 * arrays are indexed [x, y, floor] and are shared by every lookup and spawn method. The
 * levelStopped flag lets only the first ending event finish the run, and progress, savepoints and
 * coins are written through GameSettings before the scene switches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

public class LevelScript : MonoBehaviour, IUICameraAttachable
{
	/// <summary>
	/// Cause of a failed run. DealWithFailure maps each value to the tutorial hint it can re-enable
	/// and sends the value's name to analytics.
	/// </summary>
	public enum FailReason
	{
		FallOffTheFloor = 1,
		CaughtByMonster = 2,
		HitToArch = 3,
		HitToWall = 4,
		Spikes = 5,
		Bush = 6,
	}
	
	/// <summary>
	/// These are static, so they survive the scene reload done by Restart. Together they count
	/// consecutive failures with the same reason across retries, and the count resets when the
	/// reason changes.
	/// </summary>
	private static int failReasonCounter = 0;
	private static FailReason lastFailReason = FailReason.FallOffTheFloor;
	
	/// <summary>
	/// Set by the failed-level dialog just before a restart, so the elixir choice carries into the
	/// next scene load. CreateLevelFromJSONText reads it once and resets it to null; null means the
	/// elixir dialog is shown instead.
	/// </summary>
	public static bool? startWithElixir;

	public GameObject tilePrefabWood;
	public GameObject tilePrefabWoodCorner;
	public GameObject tilePrefabBamboo;
	public GameObject tilePrefabBambooCorner;
	public GameObject tilePrefabRiff;
	public GameObject puddlePrefab;

	public GameObject playerPrefab;
	public GameObject mainCameraPrefab;
	public GameObject mainCameraForClassicModePrefab;
	public GameObject monsterPrefab;
	public GameObject monsterBossPrefab;
	public GameObject hiddenMonsterIndicator;

	public GameObject bossPrefab;

	public GameObject exitPrefab;
	public GameObject bambooPrefab;
	public GameObject bambooInBushPrefab;
	public GameObject palmPrefab;
	public GameObject palm2Prefab;
	public GameObject palm3Prefab;
	public GameObject alligatorPrefab;
    public GameObject statuePrefab;
    public GameObject jungleHeadPrefab;
    public GameObject archDecorPrefab;
    public GameObject lilyPrefab;
	public GameObject savePointTotem1Prefab;
	public GameObject stonePrefab;
	public GameObject stairwayPrefab;
	public GameObject archInBushPrefab;
	public GameObject archPrefab;
	public GameObject holePrefab;
	public GameObject spikesPrefab;
	public GameObject coinPrefab;
	public GameObject rocksEntrancePrefab;
	public GameObject doorPrefab;
	public GameObject doorOpeningButtonPrefab;
	public GameObject doorClosingButtonPrefab;
	public GameObject stormPrefab;
	public GameObject magicPlatformPrefab;

    public GameObject fishRedPrefab;
    public GameObject fishBluePrefab;
    public GameObject fishYellowPrefab;

	public GameObject rockCornerPrefab;
	public GameObject rockEndPrefab;
	public GameObject rock_1Prefab;
	public GameObject rock_2Prefab;

	public GameObject waterBasePrefab;
	public GameObject waterWavesPrefab;

	public Material bossLevelSkyboxMaterial;
	
	[Header("UI")]
	public Camera uiCamera;
	public Button topPanelHomeButton;
	public Button alternativeTopPanelHomeButton;
	public Image alternativeTopPanelCrystalIcon;
	public Text levelNumberLabel;
	
	private Camera mainCamera;
	private Player player;
	private Monster monster;
	/// <summary>
	/// Spawned construction transforms, tile scripts and flood-fill visit marks, all sized and
	/// indexed by the LevelMap as [x, y, floor]. A null entry means nothing is placed on that cell.
	/// </summary>
	private Transform[,,] constructions;
	private Tile[,,] tiles;
	private int[,,] marks;
	private Transform floorContainer;

	private Lerper boostApplicationIconLerper;

	/// <summary>
	/// Static map of the level now running. It is replaced on every CreateLevelFromJSONText and can
	/// be reached without an instance.
	/// </summary>
	public static LevelMap levelMap = null;

	private List<MonsterBoss> bosses;
	private GameObject mainBoss;
	
	/// <summary>
	/// Static count of boss cut scenes played. Once it reaches three, the intro is skipped and
	/// bosses spawn straight away.
	/// </summary>
	private static int bossCutSceneLaunchCount = 0;

	/// <summary>
	/// The spawned count limits the boss waves to the map's total, and the killed count decides
	/// when a boss level is won.
	/// </summary>
	private int numberOfSpawnedBosses;
	private int numberOfKilledBosses;

	public Tutorial tutorial;
	public GameObject tutorialArrowAnimationPrefab;
	public GameObject tutorialTapAnimationPrefab;

	/// <summary>
	/// Tutorial event now shown or armed, together with a countdown of player steps until it stops
	/// time. The countdown is set to -1 when the event was already blocked, so it never reaches 0.
	/// </summary>
	private TutorialEvent? currentTutorialEvent;
	private int currentTutorialEventStopDistance;
	private GameObject currentTutorialArrow;

	public GameObject pendingDirectionArrow;

	private LevelPrefs levelPrefs;
	/// <summary>
	/// Savepoints passed during this run, in passing order. The list starts as a copy of the stored
	/// active savepoints and is written back to the preferences when the player retries.
	/// </summary>
	private List<Savepoint> passedSavepoints;

	public GameUI.ProgressPanelScript progressPanel;
	public GameObject killedBossesProgressPanel;
	public BoostApplicationPanelScript boostAnimationPanel;
	
	/// <summary>
	/// Step length of the shortest path from spawn to exit, used as the denominator of progress. A
	/// value of 0 turns progress updates off.
	/// </summary>
	private int startToFinishDistance;
	
	/// <summary>
	/// Bit mask of gestures that map instructions have disabled. A swipe or tap is ignored when its
	/// bit is set.
	/// </summary>
	private Gestures blockedGestures = Gestures.GesturesNone;

	/// <summary>
	/// Coins picked up since the last stored savepoint. They are saved with each passed totem and
	/// granted as currency when the level is finished.
	/// </summary>
	private int gatheredUnsavedCoins = 0;
	/// <summary>
	/// Id of the totem this run restarted from, sent with failure analytics. It stays 0 when the
	/// run starts from the level start.
	/// </summary>
	private int lastPassedTotem = 0;

	bool runFromEditor = false;

	/// <summary>
	/// Objects to merge with static batching, grouped by tag. The groups are filled while the level
	/// is built and combined once at the end of CreateLevelFromJSONText.
	/// </summary>
	Dictionary<String, List<GameObject>> objectsForStaticBatching;

	/// <summary>
	/// Set when the run ends by reaching the exit, failing, or killing the last boss. Every ending
	/// handler returns early once it is set, so only the first ending counts.
	/// </summary>
	bool levelStopped = false;

	private float monsterPlayerSpeedCoeff;
	private Tile ctile;

	public bool levelEditorMode;
	public InputField levelUrlInput;
	public Text errorsText;

	/// <summary>
	/// World height of one floor level. Tiles and constructions are placed at a height of floor *
	/// floorHeight.
	/// </summary>
	public float floorHeight = 2.5f;


	public void AttachUICamera (Camera uicamera) {
		uiCamera = uicamera;
	}
	
	/// <summary>
	/// Stores levelID as the current level in saved progress, then reloads the level scene. Start
	/// reads the level back from progress.
	/// </summary>
	public static void StartLevel(string levelID) {
		Progress progress = GameSettings.settings.LoadGameProgress();
		progress.currentLevel = levelID;
		GameSettings.settings.SaveGameProgress(progress);
		ScenesTransitionScript.SwitchToScene("Level");
	}
	
	/// <summary>
	/// Reloads the level scene. The stored level preferences and the static fields decide where the
	/// new run starts.
	/// </summary>
	public void Restart() {
		ScenesTransitionScript.SwitchToScene("Level");
	}
	
	/// <summary>
	/// Returns to the editor scene when the level was launched from the editor; otherwise it loads
	/// the level selection scene on top of this one.
	/// </summary>
	public void ShowLevelsPanel() {
		if (runFromEditor) {
			ScenesTransitionScript.SwitchToScene("LevelEditorScene");
		} else {
			Application.LoadLevelAdditive("LevelSelectionScene");
		}
	}
	
	/// <summary>
	/// Entry point. It detects an editor launch and wires the UI camera into the canvases. It then
	/// loads the level text from a URL in editor mode, from stored editing text when launched from
	/// the editor, or from ConfigManager otherwise.
	/// </summary>
	void Start () {
		gamePaused = false;

		// A positive run_from_editor value marks a test launch. The key is deleted so the next
		// load plays normally.
		if (PlayerPrefs.GetInt ("run_from_editor") > 0) {
			runFromEditor = true;
			levelEditorMode = false;
			
			PlayerPrefs.DeleteKey("run_from_editor");
		}

		// Points all three canvases at the camera tagged UI Camera so their UI renders through it.
		GameObject.Find("Game").GetComponent<Canvas>().worldCamera = GameObject.FindGameObjectWithTag("UI Camera").GetComponent<Camera>();
		GameObject.Find("EditorModeDebugCanvas").GetComponent<Canvas>().worldCamera = GameObject.FindGameObjectWithTag("UI Camera").GetComponent<Camera>();
		GameObject.Find("NormalModeDebugCanvas").GetComponent<Canvas>().worldCamera = GameObject.FindGameObjectWithTag("UI Camera").GetComponent<Camera>();
		
		AttachUICamera(GameObject.FindGameObjectWithTag("UI Camera").GetComponent<Camera>());

		mode = GameMode.IsometricRunner;

		Application.targetFrameRate = 60;

		Progress progress = GameSettings.settings.LoadGameProgress();
		string levelID = progress.currentLevel;
		progress.lastPlayedLevel = levelID;
		GameSettings.settings.SaveGameProgress(progress);
		
		// Both home buttons are disabled while playing the first level.
		topPanelHomeButton.interactable = alternativeTopPanelHomeButton.interactable = !(progress.IsFirstLevel(levelID));

		if (levelEditorMode)
		{
			// The last URL typed into the editor field is reused; when none is stored, a default
			// level file is used.
			var lastLevelUrl = PlayerPrefs.GetString("levelUrl");
			if (string.IsNullOrEmpty(lastLevelUrl))
			{
				lastLevelUrl = "http://levels.example/level_1.csv";
			}
			levelUrlInput.text = lastLevelUrl;
			// Loading runs as a coroutine, so the level is built after the download completes, not
			// during Start.
			StartCoroutine(LoadLevelFromURL(levelUrlInput.text));
			DestroyObject(GameObject.Find("NormalModeDebugCanvas"));
		} else
		{
			DestroyObject(GameObject.Find("EditorModeDebugCanvas"));

			string text = null;
			
			
			// Editor launches read the level text from player prefs. Normal launches also remove
			// the debug canvas.
			if (runFromEditor) {
				text = PlayerPrefs.GetString("editing_level");
			} else {
				DestroyObject(GameObject.Find("NormalModeDebugCanvas"));
				
				text = ConfigManager.instance.LoadContentsForLevel(levelID);
			}
			
			// Without level text only a camera is created, so the scene still renders.
			if (!string.IsNullOrEmpty(text)) {
				CreateLevelFromJSONText(text);

				levelNumberLabel.text = "Level " + LevelScript.levelMap.levelID;
			} else {
				CreateMainCamera();
				Debug.Log("Asset not loaded");
			}
		}
	}

	/// <summary>
	/// Appends o to the batching group for tag, creating the group's list the first time the tag is
	/// seen.
	/// </summary>
	void PutObjectForStaticbatching(GameObject o, String tag) {
		if (!objectsForStaticBatching.ContainsKey(tag)) {
			objectsForStaticBatching[tag] = new List<GameObject>();
		}
		objectsForStaticBatching[tag].Add(o);
	}
	
	/// <summary>
	/// Parses text, builds the scene, sets up the spawn and either the monster or the bosses, then
	/// chains the start dialogs. It is called once per scene load.
	/// </summary>
	void CreateLevelFromJSONText(String text) {
		levelMap = new LevelMap(text);
		// In editor mode, parse errors are listed in the error text and building stops. When there
		// are no errors, the error text object is removed.
		if (levelEditorMode) {
			if (levelMap.errors.Count > 0) {
				foreach (var error in levelMap.errors) {
					errorsText.text += error + "\n";
				}
				return;
			} else {
				Destroy(errorsText.gameObject);
			}
		}

		levelStopped = false;
		passedSavepoints = new List<Savepoint>();
		gatheredUnsavedCoins = 0;
		
		// A map that defines bosses becomes a boss level: there is no chasing monster, no
		// savepoint spawn, and a kill counter replaces the progress bar.
		var levelWithBosses = levelMap.bosses != null;

		// Preferences are loaded first because CreateConstructions reads the saved coin
		// placeholders.
		InitLevelPreferences ();
		objectsForStaticBatching = new Dictionary<string, List<GameObject>>();

		// The order matters. CreateConstructions hides tiles made by CreateFloor, the environment
		// sizes the water from those tiles, the camera is given the player, and InitLevelProgress
		// reads the player speed and the totem constructions.
		CreateFloor();
		CreateConstructions();
		CreateEnvironment();
		CreatePlayer();
		CreateMainCamera();
		InitLevelProgress();

		// Each group collected during building is merged into static batches once every object
		// exists.
		foreach (List<GameObject> objects in objectsForStaticBatching.Values) {
			StaticBatchingUtility.Combine(objects.ToArray(), null);
		}

		blockedGestures = Gestures.GesturesNone;

        MapPoint playerSpawnPoint = levelMap.playerSpawnPoint;
        MovementDirection playerSpawnDirection = levelMap.playerSpawnDirection;
        
        gatheredUnsavedCoins = 0;
        lastPassedTotem = 0;
        
		// A stored spawn savepoint moves the start to its totem and restores the coins gathered up
		// to it. It is ignored on boss levels and when its totem id is not on this map.
		if (!levelWithBosses && levelPrefs.spawnSavepoint != null && levelMap.totems.ContainsKey(levelPrefs.spawnSavepoint.totemId)) {
			var savepoint = levelPrefs.spawnSavepoint;
			var totem = levelMap.totems[savepoint.totemId];
            playerSpawnPoint = totem.position;
            playerSpawnDirection = totem.direction;
            gatheredUnsavedCoins = savepoint.coins;
            lastPassedTotem = savepoint.totemId;
		}

		RAnalytics.SendStage(GameSettings.settings.lastOpenedLevel, "lvl_start_" + levelMap.levelID);
		RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, "START_LEVEL", levelMap.levelID);

		player.MoveTo(playerSpawnPoint);
		player.SetWatchDirection(playerSpawnDirection);
		
		killedBossesProgressPanel.SetActive(levelWithBosses);
		progressPanel.gameObject.SetActive(!levelWithBosses);

		// The monster is created only after the map exists, and it starts at the player's spawn
		// facing the same way. It starts chasing when its birth event fires, unless the player is
		// already dead.
		if (!levelWithBosses) {
			//create Monster after map was created!!
			CreateMonster();
			this.monster.MoveTo(playerSpawnPoint);
			this.monster.prey = player;
			this.monster.SetWatchDirection(playerSpawnDirection);
			this.monster.evMonsterBorn += delegate(Monster obj) {
				if (!player.dead) {
					this.monster.StartChasing();
				}
			};
		} else {
			UpdateKilledBossesCounter();
		}

		// Runs when the player's birth animation ends. A normal level starts walking, sets
		// progress without animation, then shows the monster's birth. A boss level plays the cut
		// scene on its first three loads; otherwise it spawns bosses at once and walks the player
		// away from the first one, which appears three cells ahead.
		player.evPlayerBorn += delegate(Player obj) {
			if (!levelWithBosses) {
                player.WalkTo(playerSpawnDirection);
				// Animation is switched off so the bar jumps straight to the starting value, for
				// example a savepoint halfway along, instead of sliding there.
				progressPanel.animateProgress = false;
				UpdateLevelProgress();
				progressPanel.animateProgress = true;
				this.monster.ShowBirth(false);
			} else {
				if (bossCutSceneLaunchCount >= 3) {
					StartCoroutine(SpawnBossMonsters((MonsterBoss firstBoss) => {
						player.WalkTo(playerSpawnDirection.opposite());
					}));
				} else {
					StartCoroutine("PlayBossCutSceneAndStartGame");
					bossCutSceneLaunchCount++;
				}
			}
		};
		
		// Any elixir level carried over is reset to 0 at each level start.
		if (GameSettings.settings.elixirLevel > 0) {
			GameSettings.settings.elixirLevel = 0;
		}

		bool showElixirDialog = false;
		bool useElixir = false;
		
		// If startWithElixir holds a value, it decides the elixir use silently and is then
		// cleared. Otherwise an unused elixir brings up the dialog.
		if (player.HasUnusedElixir()) {
			if (startWithElixir != null) {
				useElixir = (bool)startWithElixir;
				startWithElixir = null; //This variable is static, that's important, we need to reset it after first dialog
			} else {
				showElixirDialog = true;
			}
		}
		
		// Final start step. Normal runs play the player's birth after 0.5 s, which fires
		// evPlayerBorn. Editor runs instead stop the camera chase and enable drag panning.
		Action starter = () => {
			if (!runFromEditor) {
				player.Invoke("ShowBirth", 0.5f);
			} else {
				mainCamera.GetComponent<SuperCoolCamera>().chasing = false;
				GameObject.FindObjectOfType<GestureRecognizer>().enableDragging = true;
			}
		};

		// Middle step: drinks the elixir, asks the player about it, or skips it, and in every
		// branch then calls starter.
		Action elixir = () => {
			if (useElixir) {
				player.DrinkElixir();
				RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, "DRINK_ELIXIR", levelMap.levelID);
				starter();
			} else if (showElixirDialog) {
				DialogManager.CreateDialog(DialogManager.DialogType.ElixirFound, dialog => {
					dialog.GetComponent<dialogs.Dialog_Base>().evDialogClosed += (closedDialog) => {
						if ((closedDialog as dialogs.Dialog_ElixirFound).shouldDrinkElixirResult) {
							player.DrinkElixir();
							RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, "DRINK_ELIXIR", levelMap.levelID);
						}
						starter();
					};
					DialogManager.PresentDialog(dialog);
				});
			} else {
				starter();
			}
		};
		
		// Dialog chain before the run starts. A newly unlocked boost shows its unlock dialog, then
		// the inventory. A known boost whose tutorial is unfinished shows only the inventory. In
		// both cases closing the inventory calls elixir; otherwise elixir runs at once.
		var unlockedBoost = InventoryScript.BoostUnlockedAtLevel(levelMap.levelID);
		if (unlockedBoost != null && unlockedBoost.locked) {
			DialogManager.CreateDialog(DialogManager.DialogType.BoostOpened, dialog => {
				dialog.GetComponent<dialogs.Dialog_BoostOpened>().openedBoost = unlockedBoost;
				dialog.GetComponent<dialogs.Dialog_BoostOpened>().evDialogClosed += delegate(dialogs.Dialog_Base d) {
					InventoryScript.instance.LevelBoostUp(unlockedBoost.type);
					DialogManager.CreateDialog(DialogManager.DialogType.Inventory, inventoryDialog => {
						inventoryDialog.GetComponent<dialogs.Dialog_Inventory>().unlockPendingBoost = unlockedBoost.type;
						inventoryDialog.GetComponent<dialogs.Dialog_Base>().evDialogClosed += (obj) => { elixir(); };
						DialogManager.PresentDialog(inventoryDialog);
					});
				};
				DialogManager.PresentDialog(dialog);
			});
		} else if (unlockedBoost != null && PlayerPrefs.GetInt("boost_tutorial_finished") != 1) {
			DialogManager.CreateDialog(DialogManager.DialogType.Inventory, inventoryDialog => {
				inventoryDialog.GetComponent<dialogs.Dialog_Inventory>().unlockPendingBoost = unlockedBoost.type;
				inventoryDialog.GetComponent<dialogs.Dialog_Base>().evDialogClosed += (obj) => { elixir(); };
				DialogManager.PresentDialog(inventoryDialog);
			});
			return;
		} else {
			elixir();
		}
	}
	
	/// <summary>
	/// Shows killed bosses over the total, for example 3/10. It reads bosses as a value, so it is
	/// only valid on boss levels.
	/// </summary>
	void UpdateKilledBossesCounter() {
		var counter = killedBossesProgressPanel.transform.Find("Counter").GetComponent<Text>();
		counter.text = numberOfKilledBosses + "/" + levelMap.bosses.Value.total;
	}

	/// <summary>
	/// Loads this level's stored preferences. When there is no spawn savepoint or its totem id is
	/// 1, new coin placeholders are generated and saved, so coin spots are rolled again on those
	/// starts and kept when resuming from a later totem.
	/// </summary>
	void InitLevelPreferences() {
		levelPrefs = GameSettings.settings.LoadLevelPreferences(levelMap.levelID);
		if (levelPrefs.spawnSavepoint == null || levelPrefs.spawnSavepoint.totemId == 1) {
			var limits = ConfigManager.instance.GetLevelCoinsLimits(levelMap.levelID);
			levelPrefs.GenerateAvailableCoinPlaceholders(levelMap, limits.placeholders);
			GameSettings.settings.SaveLevelPreferences(levelPrefs, levelMap.levelID);
		}
		if (levelPrefs.activeSavepoints == null) {
			levelPrefs.activeSavepoints = new List<Savepoint>();
		}
		// A copy is taken so that adding passed savepoints does not change the stored list until a
		// retry writes it back.
		passedSavepoints = new List<Savepoint>(levelPrefs.activeSavepoints);
	}
	
	/// <summary>
	/// Places a marker for every floor-0 totem on the progress bar at its share of the
	/// spawn-to-exit route. For example, a totem 30 steps from spawn on a 120-step route sits at
	/// 0.25. Previously bought savepoints are then shown as purchased and their totems lit.
	/// </summary>
	void InitLevelProgress() {
		progressPanel.progress = 0;
		var path = levelMap.ShortestPath(levelMap.playerSpawnPoint, levelMap.playerExitPoint);
		if (path == null || path.Count == 0) {
			// Without a route, progress stays at 0 and UpdateLevelProgress does nothing.
			startToFinishDistance = 0;
			Debug.Log("No path between start and exit");
			return;
		}
		
		startToFinishDistance = path.Count;
		
		// Player speed divided by the route length, so the bar slides one route step in the time
		// the player walks one tile.
		progressPanel.animateProgressSpeed = player.speed / startToFinishDistance;

		// The spawn totem is added first, at position 0, as already bought, and is lit if a
		// construction stands on the spawn cell.
		progressPanel.AddTotem(0, levelMap.playerSpawnPoint, TotemState.Purchased);
		var spawnConstruction = GetConstructionTransformAtPosition(levelMap.playerSpawnPoint.x, levelMap.playerSpawnPoint.y, levelMap.playerSpawnPoint.floor);
		if (spawnConstruction != null) {
			spawnConstruction.GetComponent<TotemScript>().FireUp();
		}
		for (int j = 0; j < levelMap.size.height; j++) {
			for (int i = 0; i < levelMap.size.width; i++) {
				var c = levelMap.constructions[i, j, 0];
				if (c != null && c.type == ConstructionObject.Totem) {
					var mapPoint = new MapPoint(i, j, 0);
					if (mapPoint == levelMap.playerSpawnPoint) {
						continue;
					}
					path = levelMap.ShortestPath(levelMap.playerSpawnPoint, mapPoint);
					if (path == null || path.Count == 0) {
						Debug.Log("Can't calculate path length");
					} else {
						progressPanel.AddTotem(path.Count / (float)startToFinishDistance, mapPoint, TotemState.Inactive);
					}
				}
			}
		}
		// Active savepoints whose totem ids are not on this map are skipped.
		foreach (var sp in levelPrefs.activeSavepoints) {
			if (!levelMap.totems.ContainsKey(sp.totemId)) continue;
			
			var totem = levelMap.totems[sp.totemId];
			progressPanel.UpdateTotemState(totem.position, TotemState.Purchased);
			
			GetConstructionTransformAtPosition(totem.position.x, totem.position.y, totem.position.floor).GetComponent<TotemScript>().FireUp();
		}
	}
	
	/// <summary>
	/// Progress is the share of the route already covered. For example, a 120-step route with 90
	/// steps left gives (120 - 90) / 120 = 0.25. A missing path leaves the bar unchanged.
	/// </summary>
	void UpdateLevelProgress() {
		if (startToFinishDistance > 0) {
			var path = levelMap.ShortestPath(player.mapPoint, levelMap.playerExitPoint);
			if (path != null) {
				progressPanel.progress = (startToFinishDistance - path.Count) / (float)startToFinishDistance;
			}
		}
	}

	/// <summary>
	/// Creates a tile object for every walkable cell. Each floor is flood-filled from walkable
	/// cells that have no tile yet, starting at the player spawn in its spawn direction, so tiles
	/// along the main route take their orientation from the direction of travel.
	/// </summary>
	void CreateFloor() {
		floorContainer = GameObject.Find("Floor").transform;

		tiles = new Tile[levelMap.size.width, levelMap.size.height, levelMap.size.floors];
		marks = new int[levelMap.size.width, levelMap.size.height, levelMap.size.floors];
		
		for(int i = 0; i < levelMap.size.width; i++) {
			for(int j = 0; j < levelMap.size.height; j++) {
				for(int f = 0; f < levelMap.size.floors; f++) {
					marks[i, j, f] = 0;	
				}
			}
		}

		for (int f = 0; f < levelMap.size.floors; f++) {
			if (levelMap.playerSpawnPoint.floor == f) {
				CreateFloorStartingFromMapPoint(levelMap.playerSpawnPoint, levelMap.playerSpawnDirection);
			}
			for (int i = 0; i < levelMap.size.width; i++) {
				for (int j = 0; j < levelMap.size.height; j++) {
					// Cells the spawn fill did not reach start their own fill, heading Right.
					if (levelMap.IsWalkablePoint(new MapPoint(i, j, f)) && tiles[i, j, f] == null) {
						CreateFloorStartingFromMapPoint(new MapPoint(i, j, f), MovementDirection.Right);
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Returns the index of sp in the stored active savepoints, compared with ==, for analytics. It
	/// returns 0 when the list has fewer than two entries or sp is not found after index 0.
	/// </summary>
	int GetTotemNumber(Savepoint sp) {
		if (levelPrefs.activeSavepoints == null || levelPrefs.activeSavepoints.Count <= 1) {
			return 0;
		}
		
		for (int i = 1; i < levelPrefs.activeSavepoints.Count; i++) {
			if (levelPrefs.activeSavepoints[i] == sp) return i;
		}
		return 0;
	}
	
	/// <summary>
	/// Depth-first fill. It marks point, places a tile shaped by which neighbours are walkable
	/// relative to direction, then recurses ahead, right and left. It returns false when the cell
	/// was already visited, is not walkable, or already has a tile.
	/// </summary>
	bool CreateFloorStartingFromMapPoint(MapPoint point, MovementDirection direction) {
		if (marks[point.x, point.y, point.floor] == 1) {
			return false;
		}
		
		// The cell is marked before the walkable check, so cells that are not walkable are not
		// visited twice either, and the recursion cannot loop.
		marks[point.x, point.y, point.floor] = 1;
		
		//if not walkable return	
		if (!levelMap.IsWalkablePoint(point)) {
			return false;
		}
		
		//some tile already exists in that position
		if (tiles[point.x, point.y, point.floor] != null) {
			return false;
		}
		
		bool left = false;
		bool right = false;
		bool straight = false;

		// A result equal to point is treated as having no walkable neighbour that way.
		var pointInFront = levelMap.GetNextWalkablePoint(point, direction);
		if (pointInFront != point) {
            straight = true;
		}
	
        var pointOnRight = levelMap.GetNextWalkablePoint(point, direction.CW90());
		if (pointOnRight != point) {
            right = true;
		}

        var pointOnLeft = levelMap.GetNextWalkablePoint(point, direction.CCW90());
        if (pointOnLeft != point)
        {
            left = true;
        }

        // A straight run with no side exits gets a plain tile, turned 90 degrees when travel is
        // horizontal.
        if (straight && !right && !left)
        {
            if (direction == MovementDirection.Right || direction == MovementDirection.Left)
            {
                PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, 90, 0)));
            }
            else
            {
                PlaceFloorTile(point, Quaternion.identity);
            }
        }
        else
        {
            // Exactly one side exit and no way ahead makes a corner. The corner tile is rotated by
            // travel direction, for example 180 degrees when travelling Right with only a left
            // exit.
            if (!straight && left && !right)
            {
                if (direction == MovementDirection.Right)
                {
                    PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, 180, 0)), true);
                }
                else if (direction == MovementDirection.Down)
                {
                    PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, -90, 0)), true);
                }
                else if (direction == MovementDirection.Up)
                {
                    PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, 90, 0)), true);
                }
                else
                {
                    PlaceFloorTile(point, Quaternion.identity, true);
                }
            }
            else if (!straight && !left && right)
            {
                if (direction == MovementDirection.Right)
                {
                    PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, 90, 0)), true);
                }
                else if (direction == MovementDirection.Down)
                {
                    PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, 180, 0)), true);
                }
                else if (direction == MovementDirection.Left)
                {
                    PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, -90, 0)), true);
                }
                else
                {
                    PlaceFloorTile(point, Quaternion.identity, true);
                }
            }
            else if (straight || left || right)
            {
                PlaceFloorTile(point, Quaternion.identity);
            }
            else
            {
                PlaceFloorTile(point, Quaternion.identity);
            }
        }


        // Recursion goes ahead first, then right, then left. A neighbour already reached by an
        // earlier branch is marked and is skipped.
        if (straight && marks[pointInFront.x, pointInFront.y, pointInFront.floor] != 1)
        {
            CreateFloorStartingFromMapPoint(pointInFront, direction);
        }
        
        if (right && marks[pointOnRight.x, pointOnRight.y, pointOnRight.floor] != 1)
        {
            CreateFloorStartingFromMapPoint(pointOnRight, direction.CW90());
        }

        if (left && marks[pointOnLeft.x, pointOnLeft.y, pointOnLeft.floor] != 1)
        {
            CreateFloorStartingFromMapPoint(pointOnLeft, direction.CCW90());
        }
        
		return true;
	}

	bool CreateFloorStartingFromMapPointOLD(MapPoint point, MovementDirection direction) {
		if (marks[point.x, point.y, point.floor] == 1) {
			return false;
        }

		marks[point.x, point.y, point.floor] = 1;
		
		//if not walkable return
		
		if (!levelMap.IsWalkablePoint(point)) {
			return false;
		}
		
		//some tile already exists in that position
		if (tiles[point.x, point.y, point.floor] != null) {
			return false;
		}
		
		bool left = false;
		bool right = false;
		bool straight = false;
		
		MapPoint nextPoint = levelMap.GetNextWalkablePoint(point, direction);
		if (nextPoint != point) {
			straight = CreateFloorStartingFromMapPoint(nextPoint, direction);
		}

		nextPoint = levelMap.GetNextWalkablePoint(point, direction.CW90());
		if (nextPoint != point) {
			right = CreateFloorStartingFromMapPoint(nextPoint, direction.CW90());
		}

		nextPoint = levelMap.GetNextWalkablePoint(point, direction.CCW90());
		if (nextPoint != point) {
			left = CreateFloorStartingFromMapPoint(nextPoint, direction.CCW90());
		}
		
		if (straight && !right && !left) {
			if (direction == MovementDirection.Right || direction == MovementDirection.Left)  {
				PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, 90, 0)));
			} else {
				PlaceFloorTile(point, Quaternion.identity);
			}
			return true;
		} else if (straight) {//straight is true
			if (left && right) {
				PlaceFloorTile(point, Quaternion.identity);
				return true;
			}
		}
		
		if (!straight) {
			if (left && !right) {
				if (direction == MovementDirection.Right) {
					PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, 180, 0)), true);
				} else if (direction == MovementDirection.Down) {
					PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, -90, 0)), true);
				} else if (direction == MovementDirection.Up) {
					PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, 90, 0)), true);
				} else {
					PlaceFloorTile(point, Quaternion.identity, true);
				}
				
				return true;
			}
		}
		
		if (!straight && !left) {
			if (right) {
				if (direction == MovementDirection.Right) {
					PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, 90, 0)), true);
				} else if (direction == MovementDirection.Down) {
					PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, 180, 0)), true);
				} else if (direction == MovementDirection.Left) {
					PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, -90, 0)), true);
				} else {
					PlaceFloorTile(point, Quaternion.identity, true);
				}
				
				return true;
			}
		}
		
		if (direction == MovementDirection.Right || direction == MovementDirection.Left) {
			PlaceFloorTile(point, Quaternion.Euler(new Vector3(0, 90, 0)));
		} else {
			PlaceFloorTile(point, Quaternion.identity);
		}
				
		return true;
	}
	
	/// <summary>
	/// Instantiates the prefab for the map's floor type at (x, floor * floorHeight, y), records its
	/// Tile in tiles, and queues its meshes for batching. Corner variants exist only for wood and
	/// bamboo; magic platform and riff tiles ignore the corner flag.
	/// </summary>
	void PlaceFloorTile(MapPoint point, Quaternion rotation, bool corner = false) {
		var floorTile = levelMap.floor[point.x, point.y, point.floor];
		if (floorTile == null) {
			Debug.LogError("There's no floor tile at point " + point);
		}
		
		GameObject tileElement = null;
		GameObject tilePrefab = null;
		
		if (floorTile.type == FloorTileType.Wood) {
			tilePrefab = corner ? tilePrefabWoodCorner : tilePrefabWood;
		} else if (floorTile.type == FloorTileType.Bamboo) {
			tilePrefab = corner ? tilePrefabBambooCorner : tilePrefabBamboo;
		} else if (floorTile.type == FloorTileType.MagicPlatform) {
            tilePrefab = magicPlatformPrefab;
		} else if (floorTile.type == FloorTileType.Riff) {
            tilePrefab = tilePrefabRiff;
        }
		
		

        if (tilePrefab == null) {
			Debug.LogError("Unsupported tile type");
		}

		tilesCreated++;
		// The tile is created with identity rotation and then given a local rotation under
		// floorContainer, so the rotation is relative to the container.
		tileElement = Instantiate(tilePrefab, new Vector3(point.x, point.floor * floorHeight, point.y), Quaternion.identity) as GameObject;
		tileElement.transform.parent = floorContainer;
		tileElement.transform.localRotation = rotation;
		
		var tileScript = tileElement.GetComponent<Tile>();
		tileScript.mapPoint = point;
		tiles[point.x, point.y, point.floor] = tileScript;

		// Magic platform tiles are left out of batching; OnPlayerEnterTileCenter moves them with a
		// Mover, and static batching would freeze them in place.
		if (floorTile.type == FloorTileType.Wood || floorTile.type == FloorTileType.Bamboo  || floorTile.type == FloorTileType.Riff) {
			PutObjectForStaticbatching(tileElement.transform.Find("Mesh").gameObject, "Floor");
		}

		if (floorTile.type == FloorTileType.Wood || floorTile.type == FloorTileType.Bamboo) {
			PutObjectForStaticbatching(tileElement.transform.Find("Shadow").gameObject, "FloorShadows");
		}
		
		// A text mesh on a tile is shown only in editor mode.
		var tm = tileElement.GetComponentInChildren<TextMesh>();
		if (tm != null) {
			tm.gameObject.SetActive(levelEditorMode);
		}
	}
	
	/// <summary>
	/// Instantiates a prefab for each construction and links doors to their buttons by door id. It
	/// then spawns a random subset of the placeholder coins, limited by the level's remaining coin
	/// capacity.
	/// </summary>
	void CreateConstructions() {
		var constructionsContainer = GameObject.Find("Constructions").transform;
		constructions = new Transform[levelMap.size.width, levelMap.size.height, levelMap.size.floors];
		
		var doors = new Dictionary<int, GameObject>();
		var doorButtons = new Dictionary<int, HashSet<GameObject>>();
		var availableCoins = new HashSet<Coin>();
		// The coin cells allowed this run come from the placeholders saved by
		// InitLevelPreferences.
		var coinPlaceholders = new HashSet<MapPoint>(levelPrefs.savedAvailableCoinPlaceholders);
		
		for (int f = 0; f < levelMap.size.floors; f++) {
			for (int j = 0; j < levelMap.size.height; j++) {
				for (int i = 0; i < levelMap.size.width; i++) {
					var construction = levelMap.constructions[i, j, f];
					if (construction == null) {
						continue;
					}
	
					// Spikes, doors, door buttons and the exit replace the floor tile, which is
					// hidden once the construction is placed.
					var hideFloorTile = false;
					GameObject constructionPrefab = null;
	
					if (construction.type == ConstructionObject.ArchDecor) {
					    constructionPrefab = archDecorPrefab;
					} else if (construction.type == ConstructionObject.Puddle) {
						constructionPrefab = puddlePrefab;
					} else if (construction.type == ConstructionObject.Lily) {
                        constructionPrefab = lilyPrefab;
                    } else if(construction.type == ConstructionObject.Totem) {
						constructionPrefab = savePointTotem1Prefab;
					} else if(construction.type == ConstructionObject.Bamboo) {
						constructionPrefab = bambooPrefab;
					} else if(construction.type == ConstructionObject.BambooInBush) {
						constructionPrefab = bambooInBushPrefab;
					} else if(construction.type == ConstructionObject.Palm) {
						constructionPrefab = palmPrefab;
					} else if(construction.type == ConstructionObject.Palm_2) {
						constructionPrefab = palm2Prefab;
					} else if(construction.type == ConstructionObject.Palm_3) {
						constructionPrefab = palm3Prefab;
					} else if(construction.type == ConstructionObject.Alligator) {
						constructionPrefab = alligatorPrefab;
					} else if(construction.type == ConstructionObject.Statue) {
						constructionPrefab = statuePrefab;
					} else if(construction.type == ConstructionObject.JungleHead) {
						constructionPrefab = jungleHeadPrefab;
					} else if(construction.type == ConstructionObject.Stone) {
						constructionPrefab = stonePrefab;
					} else if(construction.type == ConstructionObject.Water) {
					} else if(construction.type == ConstructionObject.Stairway) {
						constructionPrefab = stairwayPrefab;
					} else if(construction.type == ConstructionObject.ArchInBush) {
						constructionPrefab = archInBushPrefab;
					} else if(construction.type == ConstructionObject.Arch) {
						constructionPrefab = archPrefab;
					} else if(construction.type == ConstructionObject.Hole) {
						constructionPrefab = holePrefab;
					} else if(construction.type == ConstructionObject.Spikes) {
						constructionPrefab = spikesPrefab;
						hideFloorTile = true;
					} else if(construction.type == ConstructionObject.RocksEntrance) {
						constructionPrefab = rocksEntrancePrefab;
					} else if (construction.type == ConstructionObject.Door) {
						constructionPrefab = doorPrefab;
						hideFloorTile = true;
					} else if (construction.type == ConstructionObject.DoorOpeningButton) {
						constructionPrefab = doorOpeningButtonPrefab;
						hideFloorTile = true;
					} else if (construction.type == ConstructionObject.DoorClosingButton) {
						constructionPrefab = doorClosingButtonPrefab;
						hideFloorTile = true;
					} else if (construction.type == ConstructionObject.Storm) {
						constructionPrefab = stormPrefab;
					} else if(construction.type == ConstructionObject.Coin) {
						if (coinPlaceholders.Contains(construction.position)) { //spawn placeholders
							var coin = construction as Coin;
							if (coin.bottom) {
								coin.floorOffset = -0.75f; //-0.5f - 0.75f; magic number
							}
							availableCoins.Add(coin);
						}
					} else if(construction.type == ConstructionObject.Exit) {
						constructionPrefab = exitPrefab;
						hideFloorTile = true;
					} else if (construction.type == ConstructionObject.FishRed) {
                        constructionPrefab = fishRedPrefab;
                    } else if (construction.type == ConstructionObject.FishBlue)
                    {
                        constructionPrefab = fishBluePrefab;
                    } else if (construction.type == ConstructionObject.FishYellow) {
                        constructionPrefab = fishYellowPrefab;
                    } else if (construction.type == ConstructionObject.Rock_Corner) {
                        constructionPrefab = rockCornerPrefab;
                    } else if (construction.type == ConstructionObject.Rock_End) {
                        constructionPrefab = rockEndPrefab;
                    } else if (construction.type == ConstructionObject.Rock_1) {
                        constructionPrefab = rock_1Prefab;
                    } else if (construction.type == ConstructionObject.Rock_2) {
                        constructionPrefab = rock_2Prefab;
                    } else if(construction.type == ConstructionObject.Boss) {
						constructionPrefab = bossPrefab;
					}
	
					if (constructionPrefab != null) {
						var c = InstantiateConstruction(constructionPrefab, construction, constructionsContainer);

						// Doors are recorded by id together with their initial open state. Opening
						// and closing buttons are grouped by the door id they control.
						if (construction.type == ConstructionObject.Door) {
							var door = construction as Door;
							doors[door.id] = c;
							c.GetComponentInChildren<DoorScript>().initiallyOpened = !door.closed;
						} else if (construction.type == ConstructionObject.DoorOpeningButton) {
							var doorButton = construction as DoorOpeningButton;
							if (!doorButtons.ContainsKey(doorButton.doorId)) {
								doorButtons[doorButton.doorId] = new HashSet<GameObject>();
							}
							doorButtons[doorButton.doorId].Add(c);
						}
						else if (construction.type == ConstructionObject.DoorClosingButton) {
							var doorButton = construction as DoorClosingButton;
							if (!doorButtons.ContainsKey(doorButton.doorId)) {
								doorButtons[doorButton.doorId] = new HashSet<GameObject>();
							}
							doorButtons[doorButton.doorId].Add(c);
						}
						else if (construction.type == ConstructionObject.Storm) {
							var s = construction as Storm;
							c.GetComponent<StormScript>().direction = s.direction;
							c.GetComponent<StormScript>().distance = s.distance;
						} else if (construction.type == ConstructionObject.Boss) {
							// The boss model is shifted from its cell by (17, 0, 7) in local space
							// and kept as mainBoss for the cut scene.
							c.transform.localPosition += new Vector3(17f, 0f, 7f);
							mainBoss = c;
						} else if (construction.type == ConstructionObject.Rock_1 || 
								construction.type == ConstructionObject.Rock_2 || 
								construction.type == ConstructionObject.Rock_Corner || 
								construction.type == ConstructionObject.Rock_End) {
							PutObjectForStaticbatching(c.transform.Find("Mesh").gameObject, "Rocks");
						}
						if (hideFloorTile) {
                            Tile tile = GetTileAtPosition(construction.position.x, construction.position.y, construction.position.floor);
							if (tile != null) {
								tile.gameObject.SetActive(false);
							}
						}
					}
				}
			}
		}
		
		// Buttons whose door id has no matching door are left unassigned.
		foreach (var doorId in doorButtons.Keys) {
			if (doors.ContainsKey(doorId)) {
				var door = doors[doorId];
				foreach (var button in doorButtons[doorId]) {
					button.GetComponent<DoorButtonScript>().door = door;
				}
			}
		}
		
		// The coins still droppable are the level's capacity minus coins gathered in earlier
		// finishes. For example, a capacity of 50 with 42 gathered allows at most 8.
		var limits = ConfigManager.instance.GetLevelCoinsLimits(levelMap.levelID);
		var coinDropCount = limits.capacity - levelPrefs.totalNumberOfGatheredCoins;
		
		//spawn some available coins
		if (coinDropCount > 0) {
			// Fisher–Yates shuffle: each step swaps a random index below i with the last
			// unshuffled slot, giving every order the same chance.
			System.Random rnd = new System.Random();
			List<Coin> shuffledList = new List<Coin>(availableCoins);
			for (int i = availableCoins.Count; i > 1; i--)
			{
				int j = rnd.Next(i);
				// simple swap
				var tmp = shuffledList[j];
				shuffledList[j] = shuffledList[i-1];
				shuffledList[i-1] = tmp;
			}
			
			// The count is also capped by the number of placeholders, so 8 allowed with 5
			// placeholders spawns 5. Each coin's shadow is shifted by the coin's floor offset.
			for (int i = 0; i < coinDropCount && i < availableCoins.Count; i++) {
				var coin = InstantiateConstruction(coinPrefab, shuffledList[i], constructionsContainer);
				coin.transform.Find("Shadow").Translate(new Vector3(0, 0, shuffledList[i].floorOffset));
			}
		}
	}

	/// <summary>
	/// Places prefab on the construction's cell at height prefab y + floor * floorHeight +
	/// floorOffset. It records the object in constructions, so a later object on the same cell
	/// replaces the entry, and gives its MapObject the cell. A rotation of 0 keeps the prefab's
	/// rotation, and a scale of 1 keeps the prefab's scale.
	/// </summary>
	GameObject InstantiateConstruction(GameObject prefab, Construction construction, Transform parent = null) {
		MapPoint point = construction.position;
		var o = Instantiate(prefab, new Vector3(point.x, prefab.transform.position.y + point.floor * floorHeight + construction.floorOffset, point.y), Quaternion.identity) as GameObject;
		o.transform.parent = parent;
		constructions[point.x, point.y, point.floor] = o.transform;
		
		if (construction.rotation != 0) {
			o.transform.localRotation = Quaternion.Euler(new Vector3(0, construction.rotation, 0));
		} else {
			o.transform.localRotation = prefab.transform.localRotation;
		}
		
		if (construction.scale != 1.0f) {
			o.transform.localScale = new Vector3(construction.scale, construction.scale, construction.scale);
		}
		
		var ms = o.GetComponent<MapObject>();
		if (ms == null) {
			ms = o.GetComponentInChildren<MapObject>();
		}
		if (ms != null) {
			ms.mapPoint = point;
		}
		
		return o;
	}

	int tilesCreated = 0;
	
	/// <summary>
	/// Covers the bounds of the floor-0 tiles, plus a 100-unit margin, with one scaled water plane
	/// and a grid of wave objects every 20 units, then batches the waves.
	/// </summary>
	void CreateEnvironment() {
			var envContainer = transform.Find("Env");
			
			float minX = 1e10f;
			float minZ = 1e12f;
			float maxX = -1e15f;
			float maxZ = -1e16f;
			
			float waterExtraUptake = 20;
	
			for(int i = 0; i < levelMap.size.height; i++) {
				for (int j = 0; j < levelMap.size.width; j++) {
					var tile = tiles[j, i, 0];
					if (tile == null) continue;
					
					var tilePosition = tile.transform.position;
					
					if (tilePosition.x < minX) minX = tilePosition.x;
					if (tilePosition.x > maxX) maxX = tilePosition.x;
					
					if (tilePosition.z < minZ) minZ = tilePosition.z;
					if (tilePosition.z > maxZ) maxZ = tilePosition.z;
					
				}
			}
			
			minX -= 100;
			minZ -= 100;
			maxX += 100;
			maxZ += 100;

			// The plane is 3 * 20 units wider and is shifted back by 20, so its edges sit 20 units
			// beyond the low bound and 40 units beyond the high bound.
			float waterWidth  = maxX - minX + waterExtraUptake * 3;
			float waterHeight = maxZ - minZ + waterExtraUptake * 3;

			GameObject water = Instantiate(waterBasePrefab, waterBasePrefab.transform.position, waterBasePrefab.transform.localRotation) as GameObject;
			water.transform.SetParent(envContainer);
			water.transform.localScale = new Vector3(waterWidth, waterHeight, 1);
			water.transform.position = new Vector3(minX + waterWidth/2 - waterExtraUptake, water.transform.position.y, minZ + waterHeight/2 - waterExtraUptake);
			// Texture tiling grows with size at three repeats per 100 units, so the pattern
			// density stays constant.
			water.GetComponent<Renderer>().material.mainTextureScale = new Vector2(3.0f * waterWidth/100.0f, 3.0f * waterHeight/100.0f);

			float waveStep = 20;
			List<GameObject> objects = new List<GameObject>();
			// The wave grid has ceil(width / 20) by ceil(height / 20) cells, starting half a step
			// before the low corner. For example, 300 by 260 gives 15 by 13 waves.
			for (int i = 0; i < Math.Ceiling(waterWidth / waveStep); i++) {
				for (int j = 0; j < Math.Ceiling(waterHeight / waveStep); j++) {
					GameObject waterWave = Instantiate(waterWavesPrefab, waterWavesPrefab.transform.position, waterWavesPrefab.transform.localRotation) as GameObject;
					waterWave.transform.SetParent(envContainer);
					waterWave.transform.position = new Vector3(i * waveStep - waveStep /2 + minX, waterWavesPrefab.transform.position.y, j * waveStep - waveStep/2 + minZ);
					objects.Add(waterWave);
				}
			}
			StaticBatchingUtility.Combine(objects.ToArray(), null);
	}
	
	/// <summary>
	/// Spawns the chasing monster off the map at x = -100 with the player's speed. Its damage and
	/// healing are set from global settings first, then overridden by the level's own settings,
	/// which are parsed with the invariant culture so "1.5" reads the same in every locale.
	/// </summary>
	void CreateMonster() {
		var monsterO = Instantiate(monsterPrefab, new Vector3(-100, monsterPrefab.transform.position.y, 0), monsterPrefab.transform.rotation) as GameObject;
		monster = monsterO.GetComponent<Monster>();
		monster.speed = player.speed;
		monster.transform.SetParent(GameObject.Find("Root").transform);

		// Monster steps are what trigger the puddle tutorial.
		monster.evChangeMapPosition += OnMonsterChangedPosition;
		
		var speedCoeff = GameSettings.settings.monsterPlayerSpeedCoeff;
		if (speedCoeff != null)
			monsterPlayerSpeedCoeff = (float)GameSettings.settings.monsterPlayerSpeedCoeff;
		var speedDamage = GameSettings.settings.speedDamage;
		if (speedDamage != null)
			monster.speedDamage = (float)GameSettings.settings.speedDamage;
		var healingSpeed = GameSettings.settings.healingSpeed;
		if (healingSpeed != null)
			monster.healingSpeed = (float)GameSettings.settings.healingSpeed;
			
		if (levelMap.settings.ContainsKey("monster_speed_1")) {
			monster.speed_1_modifier = (float)Convert.ToDouble(levelMap.settings["monster_speed_1"], CultureInfo.InvariantCulture);
		}

		if (levelMap.settings.ContainsKey("monster_speed_2")) {
			monster.speed_2_modifier = (float)Convert.ToDouble(levelMap.settings["monster_speed_2"], CultureInfo.InvariantCulture);
		}

		if (levelMap.settings.ContainsKey("monster_damage")) {
			monster.speedDamage = (float)Convert.ToDouble(levelMap.settings["monster_damage"], CultureInfo.InvariantCulture);
		}
		
		if (levelMap.settings.ContainsKey("monster_heal_speed")) {
			monster.healingSpeed = (float)Convert.ToDouble(levelMap.settings["monster_heal_speed"], CultureInfo.InvariantCulture);
		}
	}
	
	/// <summary>
	/// Spawns the player at the origin under Root and subscribes every gameplay handler. When
	/// settings hold no speed yet, the prefab's speed is stored; otherwise the stored speed is
	/// applied.
	/// </summary>
	void CreatePlayer() {
		var playerO = Instantiate(playerPrefab, new Vector3(0, playerPrefab.transform.position.y, 0), playerPrefab.transform.rotation) as GameObject;
		playerO.tag = "Player";

		playerO.transform.SetParent(GameObject.Find("Root").transform);

		player = playerO.GetComponent<Player>();
		
		var playerSpeed = GameSettings.settings.playerSpeed;
		if (playerSpeed == null) {
			GameSettings.settings.playerSpeed = player.speed;
		} else {
			player.speed = (float)GameSettings.settings.playerSpeed;
		}
		
		player.evChangeMapPosition += OnPlayerChangedPosition;
		player.evEnterTileCenter += OnPlayerEnterTileCenter;
		player.evPlayerPassingTotem += OnPlayerPassingTotem;
		player.evPlayerReachedExit += OnPlayerReachedExit;
		player.evPlayerFellOffTheFloor += OnPlayerFellOffTheFloor;
		player.evPlayerStuckInTrash += OnPlayerStuckInTrash;
		player.evPlayerCaughtByMonster += OnCaughtByMonster;
		player.evPlayerGatheredCoin += OnPlayerGatheredCoin;
		player.evPlayerChangedPendingDirection += OnPlayerChangedPendingDirection;
		player.evPlayerAppliedBoost += OnPlayerAppliedBoost;
	}

	/// <summary>
	/// Turns the queued-turn arrow toward direction and moves it onto the first cell on the current
	/// heading from which that turn is walkable, then plays its effect. None is ignored, and the
	/// arrow stays put if the walkable run ends before such a cell.
	/// </summary>
	void OnPlayerChangedPendingDirection(Player p, MovementDirection direction) {
		if (direction == MovementDirection.None) {
			return;
		}

		if (direction == MovementDirection.Up) {
			pendingDirectionArrow.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		} else if (direction == MovementDirection.Right) {
			pendingDirectionArrow.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);
		} else if (direction == MovementDirection.Down) {
			pendingDirectionArrow.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		} else {
			pendingDirectionArrow.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		}
		
		// Checks the player's own cell first, then steps forward one cell at a time. For example,
		// running Right with an opening Up three cells ahead places the arrow on that third cell.
		MapPoint? turnPoint = null;
		var point = p.mapPoint;
		while (true) {
			if (levelMap.IsWalkablePoint(point.Next(direction, 1))) {
				turnPoint = point;
				break;
			}
			point = point.Next(player.direction, 1);
			if (!levelMap.IsWalkablePoint(point)) {
				break;
			}
		}
		
		if (turnPoint == null) {
			return;
		}
		
		pendingDirectionArrow.transform.position = MapPointToWorld(turnPoint.Value) + new Vector3(0, 0.22f, 0);
		
		var fxObject = pendingDirectionArrow.transform.Find("FX");
		var fx = fxObject.GetComponent<ParticleSystem>();
		fx.Play();
	}

	/// <summary>
	/// Counts the coin and flies it to the top of the screen. Its position is projected through the
	/// main camera's viewport into the UI camera's world, and its layer is set to 5, the UI layer,
	/// so the UI camera draws it. The coin is destroyed when its Mover stops.
	/// </summary>
	void OnPlayerGatheredCoin(Player p, GameObject coin) {
		Mover moverScriptOfTheCoin = coin.GetComponent<Mover>();
		if (moverScriptOfTheCoin == null) {
			Debug.LogError("Mover script must be attached to a coin");
		}
		
		gatheredUnsavedCoins++;
		
		Camera worldCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		
		var coinWorldPoint = uiCamera.ViewportToWorldPoint(worldCamera.WorldToViewportPoint(coin.transform.localPosition));
		// The target is viewport point (0.5, 0.98), the top centre, at depth 0.1 from the UI
		// camera.
		var targetWorldPoint = uiCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.98f, 0.1f));
		
		coin.layer = 5;
		foreach (var transform in coin.GetComponentsInChildren<Transform>()) {
			transform.gameObject.layer = 5;
		}
			
		moverScriptOfTheCoin.from = coinWorldPoint;
		moverScriptOfTheCoin.to = targetWorldPoint;
		moverScriptOfTheCoin.speed = 2.5f;
		moverScriptOfTheCoin.Move();
		moverScriptOfTheCoin.worldSpace = true;

		moverScriptOfTheCoin.evMoverStopped += (Mover mover) => {
			DestroyObject(mover.gameObject);
		};
		// The coin is taken out of constructions at once, so cell lookups stop seeing it while it
		// flies.
		RemoveConstruction(coin);
	}

	/// <summary>
	/// Boss intro: switches to the boss skybox, runs the camera cut scene for 4.5 s, waits for the
	/// main boss animation sequence, then spawns the first boss instantly and walks the player away
	/// from it.
	/// </summary>
	private IEnumerator PlayBossCutSceneAndStartGame() {
		RenderSettings.skybox = bossLevelSkyboxMaterial;
		mainCamera.clearFlags = CameraClearFlags.Skybox;
		mainCamera.GetComponent<SuperCoolCamera>().LaunchBossCutSceneAnimation();
		yield return new WaitForSeconds(4.5f);
		yield return StartCoroutine(mainBoss.GetComponent<MainBoss>().StartPlayingAnimationsSequence());
		yield return StartCoroutine(SpawnBossMonsters((MonsterBoss firstBoss) => {
			player.WalkTo(levelMap.playerSpawnDirection.opposite());
		}, true));
	}
	
	/// <summary>
	/// Clears the constructions entry at the object's MapObject cell; the object itself is not
	/// destroyed.
	/// </summary>
	void RemoveConstruction(GameObject go) {
		MapObject mapObject = go.GetComponent<MapObject>();
		if (mapObject != null) {
			constructions[mapObject.mapPoint.x, mapObject.mapPoint.y, mapObject.mapPoint.floor] = null;
		}
	}
	
	IEnumerator ScheduleConstructionRemoval(GameObject go, MapPoint mp, float delay) {
		yield return new WaitForSeconds(delay);
		constructions[mp.x, mp.y, mp.floor] = null;
		DestroyObject(go);
	}
	
	/// <summary>
	/// Finishes a monster level. It plays the exit effects, clears savepoints so the next run
	/// starts from the beginning, adds this run's coins to the stored total and to the currency,
	/// stops both walkers, shows the cleared dialog and advances saved progress.
	/// </summary>
	void OnPlayerReachedExit(Player p) {
		if (levelStopped) {
			return;
		}
		levelStopped = true;

		var exitConstruction = GetConstructionTransformAtPosition(p.mapPoint.x, p.mapPoint.y, p.mapPoint.floor);
		foreach (var ps in exitConstruction.GetComponentsInChildren<ParticleSystem>()) {
			ps.Play();
		}
		
		progressPanel.progress = 1.0f;

		levelPrefs.activeSavepoints = null;
		levelPrefs.spawnSavepoint = null;
		// Adding to the stored total lowers the coins that CreateConstructions may drop on later
		// runs.
		levelPrefs.totalNumberOfGatheredCoins += gatheredUnsavedCoins;
		
		GameSettings.settings.SaveLevelPreferences(levelPrefs, levelMap.levelID);

		Soomla.Store.StoreInventory.GiveItem("currency_coins", gatheredUnsavedCoins);

		player.StopWalking();
		if (monster != null) {
			monster.StopWalking();
			monster.Die();
		}

		Progress gameProgress = GameSettings.settings.LoadGameProgress();
		bool firstLevel = gameProgress.IsFirstLevel(gameProgress.currentLevel);
		DialogManager.CreateDialog(DialogManager.DialogType.LevelCleared, dialog => {
			var c = dialog.GetComponent<dialogs.Dialog_LevelCleared>();
			c.SetReward(gatheredUnsavedCoins);
			// The cleared dialog shows this run's coins and runs in tutorial mode on the first
			// level.
			c.tutorialMode = firstLevel;
			c.evLevelClearedDialog_NextLevel += OnLevelClearedNextLevelButton;
			c.evLevelClearedDialog_RestartLevel += OnLevelClearedReplayButton;
			DialogManager.PresentDialog(dialog, 1f);
		});
		
	 	try {
			// The rate prompt is considered only when this is the furthest opened level.
			// MoveToNextLevel throws at the last level, and that is ignored so progress is still
			// saved.
			if (gameProgress.currentLevel == gameProgress.lastOpenedLevel) {
				ScheduleRateUsDialog();
			}
			
			gameProgress.MoveToNextLevel();
		} catch (Progress.NoMoreLevelsException)
		{
			//Пользователь дошел до конца игры. Пока прсто игнорируем.
		}
	 
		GameSettings.settings.SaveGameProgress(gameProgress);
		RAnalytics.SendStage(GameSettings.settings.lastOpenedLevel, "lvl_finished_" + levelMap.levelID);
		RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, "FINISH_LEVEL", levelMap.levelID, gatheredUnsavedCoins);
		if (levelMap.levelID == "0") {
			AppsFlyer.trackEvent("TAPJOY_LEVEL_PASSED_0", null);
		} else if (levelMap.levelID == "1") {
			AppsFlyer.trackEvent("TAPJOY_LEVEL_PASSED_1", null);
		}
	}
	
	void ScheduleRateUsDialog() {
		var rateUsStatus = (RateUsStatus)PlayerPrefs.GetInt ("rate_us");
		var suitableLevels = new string[] {"2", "5", "9", "12", "15", "18", "21", "24", "27"};
		// A rate request is flagged only once, from NOT_RATED, and only on the listed level ids.
		if (rateUsStatus == RateUsStatus.NOT_RATED && Array.IndexOf (suitableLevels, levelMap.levelID) != -1) {
			PlayerPrefs.SetInt ("rate_us", (int)RateUsStatus.SCHEDULED);
		}
	}
	
	
	public void OnLevelClearedNextLevelButton(GameObject dialog) {
		ScenesTransitionScript.SwitchToScene("Map");
	}
	
	/// <summary>
	/// Closes the dialog and replays through StartLevel, which stores this level as the current one
	/// first.
	/// </summary>
	public void OnLevelClearedReplayButton(GameObject dialog) {
		DialogManager.CloseDialog(dialog);
		StartLevel(levelMap.levelID);
	}
	
	void AnimateBoostAppliedIcon(Player p, Boost boost) {
		var icon = GameObject.Find("BoostAppliedIcon");
		var img = icon.GetComponent<Image>();
		img.sprite = InventoryScript.instance.bigIcons[(int)boost.type];
		if (boostApplicationIconLerper == null) {
			boostApplicationIconLerper = gameObject.AddComponent<Lerper>();
		}
		boostApplicationIconLerper.Lerp(new Vector3(1f, 255f, 0f), new Vector3(6f, 156f, 0f), 4.3f, (Vector3 args, bool stop) => {
			img.color = new Color32(255, 255, 255, (byte)args.y);
			icon.transform.localScale = Vector3.one * args.x;
			icon.transform.localPosition = new Vector3(0f, args.z, 0f);
			if (stop) {
				img.color = new Color(255f, 255f, 255f, 0f);
				icon.transform.localScale = Vector3.one;
				icon.transform.localPosition = Vector3.zero;
			}
		});
	}
	
	/// <summary>
	/// Plays the elixir animation when the boost came from an elixir, and the boost type's
	/// animation otherwise.
	/// </summary>
	void OnPlayerAppliedBoost(Player p, Boost boost, bool elixirWasUsed) {
		if (elixirWasUsed) {
			boostAnimationPanel.PlayAnimationForElixir();
		} else {
			boostAnimationPanel.PlayAnimationForBoost(boost.type);
		}
	}
	
	void DebugTilesRed(WalkerScript w) {
		ctile = GetTileAtPosition(w.mapPoint.x, w.mapPoint.y, w.mapPoint.floor);
		var r = ctile.GetComponentInChildren<MeshRenderer>();
		if (r != null) {
			r.material.color = Color.red;
		}
	}

	void DebugTilesGreen(WalkerScript w) {
		ctile = GetTileAtPosition(w.mapPoint.x, w.mapPoint.y, w.mapPoint.floor);
		var r = ctile.GetComponentInChildren<MeshRenderer>();
		if (r != null) {
			r.material.color = Color.green;
		}
	}

	void DebugTilesBlue(WalkerScript w) {
		ctile = GetTileAtPosition(w.mapPoint.x, w.mapPoint.y, w.mapPoint.floor);
		var r = ctile.GetComponentInChildren<MeshRenderer>();
		if (r != null) {
			r.material.color = Color.blue;
		}
	}

	/// <summary>
	/// Instantiates the camera under Root and gives it the player to follow if one exists. It then
	/// syncs the orthographic size with settings: a stored size wins; otherwise the prefab's size
	/// is stored.
	/// </summary>
	void CreateMainCamera() {
		var cameraO = Instantiate(mainCameraPrefab, mainCameraPrefab.transform.position, mainCameraPrefab.transform.rotation) as GameObject;
		cameraO.tag = "MainCamera";
		
		cameraO.transform.SetParent(GameObject.Find("Root").transform);
		
		if (player != null) {
			cameraO.GetComponent<SuperCoolCamera>().player = player;
		}
		
		mainCamera = cameraO.GetComponent<Camera>();
		
		var cameraSize = GameSettings.settings.cameraSize;
		if (cameraSize == null) {
			GameSettings.settings.cameraSize = cameraO.GetComponent<Camera>().orthographicSize;
		} else {
			cameraO.GetComponent<Camera>().orthographicSize = (float)GameSettings.settings.cameraSize;
		}
	}
	
	public void ShowInventory() {
		DialogManager.PresentDialog(DialogManager.DialogType.Inventory);
	}
	
	/// <summary>
	/// Fills the failed dialog with current progress and every totem marker, shows the elixir panel
	/// if an elixir is unused, and routes totem picks to OnLevelFailedDialog_TotemSelected. The
	/// dialog is active while it is filled, then deactivated again before being presented after
	/// delay seconds.
	/// </summary>
	void ShowInitializedLevelFailedDialog(float delay = 0f) {
		DialogManager.CreateDialog(DialogManager.DialogType.LevelFailed, dialog => {
			var d = dialog.GetComponent<dialogs.Dialog_LevelFailed>();
			dialog.SetActive(true);
			
			d.SetProgress(progressPanel.progress);

			foreach (var mp in progressPanel.totems.Keys) {
				var entry = progressPanel.totems[mp];
				d.AddTotem(entry.position, mp, entry.state);
			}
			
			d.showElixirPanel = player.HasUnusedElixir();
			d.totemSelectedEvent.AddListener(OnLevelFailedDialog_TotemSelected);
			dialog.SetActive(false);
			
			if (delay > 0) {
				DialogManager.PresentDialog(dialog, delay);
			} else {
				DialogManager.PresentDialog(dialog);
			}
		});

	}
	
	/// <summary>
	/// Boss variant: shows killed bosses against the total and restarts the level on its restart
	/// event.
	/// </summary>
	void ShowInitializedLevelWithBossesFailedDialog(float delay) {
		DialogManager.CreateDialog(DialogManager.DialogType.LevelWithBossesFailed, dialog => {
			dialog.SetActive(true);
			var d = dialog.GetComponent<dialogs.Dialog_LevelWithBossesFailed>();
			d.totalMonsters = levelMap.bosses.Value.total;
			d.killedMonsters = numberOfKilledBosses;
			d.evLevelWithBossesFailedDialog_RestartLevel += delegate(GameObject dlg) {
				DialogManager.CloseDialog(dlg);
				StartLevel(levelMap.levelID);
			};
			dialog.SetActive(false);
			
			if (delay > 0) {
				DialogManager.PresentDialog(dialog, delay);
			} else {
				DialogManager.PresentDialog(dialog);
			}
		});
	}
	
	/// <summary>
	/// Hides the tutorial, sends failure analytics and may re-enable one tutorial hint for the
	/// cause. If the hint mapped to this reason is blocked in preferences, it is unblocked and
	/// saved so it shows on the next attempt, and the static counter restarts.
	/// </summary>
	void DealWithFailure(FailReason reason, MapPoint mp) {
		//Hide active tutorial
		tutorial.Hide();

		RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, "LEVEL_FAILED", levelMap.levelID, 0, mp.x + ";" + mp.y);
		// The fail type is reported only while playing the furthest opened level.
		if (GameSettings.settings.lastOpenedLevel.ToString() == levelMap.levelID) {
			RAnalytics.SendCommonAction(Convert.ToInt32(levelMap.levelID), "LEVEL_FAIL_TYPE", reason.ToString());
		}
		// These three level ids report killed bosses instead of the last passed totem.
		if (levelMap.levelID == "7") {
			RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, "BOSS_LEVEL_1_FAILED", numberOfKilledBosses.ToString());
		} else if (levelMap.levelID == "17") {
			RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, "BOSS_LEVEL_2_FAILED", numberOfKilledBosses.ToString());
		} else if (levelMap.levelID == "30") {
			RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, "BOSS_LEVEL_3_FAILED", numberOfKilledBosses.ToString());
		} else if (GameSettings.settings.lastOpenedLevel.ToString() == levelMap.levelID) {
			RAnalytics.SendCommonAction(Convert.ToInt32(levelMap.levelID), "LEVEL_FAIL_TOTEM", lastPassedTotem.ToString());
		}

		if (lastFailReason != reason) {
			lastFailReason = reason;
			failReasonCounter = 0;
		}
		failReasonCounter++;
		
		if (failReasonCounter > 0) {
			// Falls map to the Turn hint by default; each other reason has its own, for example
			// CaughtByMonster maps to Puddle.
			TutorialEventType t = TutorialEventType.Turn;
			if (lastFailReason == FailReason.CaughtByMonster) {
				t = TutorialEventType.Puddle;
			} else if (lastFailReason == FailReason.HitToArch) {
				t = TutorialEventType.Arch;
			} else if(lastFailReason == FailReason.HitToWall) {
				t = TutorialEventType.Breakthrough;
			} else if(lastFailReason == FailReason.Spikes) {
				t = TutorialEventType.Spikes;
			} else if(lastFailReason == FailReason.Bush) {
				t = TutorialEventType.Shoot;
			}
			
			if (levelPrefs.TutorialEventBlocked(t)) {
				levelPrefs.UnblockTutorialEvent(t);
				failReasonCounter = 0;
				GameSettings.settings.SaveLevelPreferences(levelPrefs, levelMap.levelID);
			}
		}
	}

	/// <summary>
	/// Ends the run on a fall. It records the failure, stops the monster, or every boss and the
	/// boss spawning, and stops the camera chase. After 1.6 s it either restarts from the last
	/// passed totem on the first level outside editor mode, or shows the matching failed dialog.
	/// </summary>
	void OnPlayerFellOffTheFloor(Player p, MapPoint mpoint, MovementDirection direction) {
		if (levelStopped) {
			return;
		}
		levelStopped = true;

		DealWithFailure(FailReason.FallOffTheFloor, mpoint);

		if (monster != null) {
			monster.StopWalking(true);
			monster.StopChasing();
		} 
		else if (bosses != null) { 
			StopCoroutine("SpawnBossMonsters");
			foreach (var b in bosses) {
				b.StopWalking();
				b.StopChasing();
			}
		}
		mainCamera.GetComponent<SuperCoolCamera>().chasing = false;

		Progress gameProgress = GameSettings.settings.LoadGameProgress();
		if (gameProgress.IsFirstLevel(gameProgress.currentLevel) && !levelEditorMode) {
			Invoke("StartFromLastActivedTotem", 1.6f);
		} else if (bosses != null) {
			ShowInitializedLevelWithBossesFailedDialog(1.6f);
		} else {
			ShowInitializedLevelFailedDialog(1.6f);
		}
	}
	
	/// <summary>
	/// Same ending when the player hits an obstacle; the obstacle's component picks the fail
	/// reason. An obstacle that matches none of them records no failure but still ends the run.
	/// </summary>
	void OnPlayerStuckInTrash(Player p, MapPoint mpoint, MovementDirection direction, Obstacle trash) {
		if (levelStopped) {
			return;
		}
		levelStopped = true;
		if (trash.gameObject.GetComponent<SpikesScript>() != null) {
			DealWithFailure(FailReason.Spikes, mpoint);
		} else if (trash.gameObject.GetComponent<Arch>() != null) {
			DealWithFailure(FailReason.HitToArch, mpoint);
		} else if (trash.gameObject.GetComponent<BambooObstacle>() != null) {
			DealWithFailure(FailReason.HitToWall, mpoint);
		} else if (trash.gameObject.GetComponent<BambooInBushObstacle>() != null ||
                   trash.gameObject.GetComponent<ArcInBush>() != null) {
			DealWithFailure(FailReason.Bush, mpoint);
		} 

		if (monster != null) {
			monster.StopWalking(true);
			monster.StopChasing();
		} 
		else if (bosses != null) 
		{ 
			StopCoroutine("SpawnBossMonsters");
			foreach (var b in bosses) {
				b.StopWalking();
				b.StopChasing();
			}
		}

		var delay = 1.6f;

		Progress gameProgress = GameSettings.settings.LoadGameProgress();
		if (gameProgress.IsFirstLevel(gameProgress.currentLevel) && !levelEditorMode) {
			Invoke("StartFromLastActivedTotem", delay);
		} else if (bosses != null) {
			ShowInitializedLevelWithBossesFailedDialog(delay);
		} else {
			ShowInitializedLevelFailedDialog(delay);
		}
	}
	
	/// <summary>
	/// Capture ending. The failed dialogs wait 2 s here, while the first-level restart keeps 1.6 s.
	/// </summary>
	void OnCaughtByMonster(Player p, MapPoint mpoint, MovementDirection direction) {
		if (levelStopped) {
			return;
		}
		levelStopped = true;

		DealWithFailure(FailReason.CaughtByMonster, mpoint);

		if (monster != null) {
			monster.StopWalking();
			monster.StopChasing();
		} else if (bosses != null) { 
			StopCoroutine("SpawnBossMonsters");
			foreach (var b in bosses) {
				b.StopWalking();
				b.StopChasing();
			}
		}
		
		Progress gameProgress = GameSettings.settings.LoadGameProgress();
		if (gameProgress.IsFirstLevel(gameProgress.currentLevel) && !levelEditorMode) {
			Invoke("StartFromLastActivedTotem", 1.6f);
		} else if (bosses != null) {
			ShowInitializedLevelWithBossesFailedDialog(2.0f);
		} else {
			ShowInitializedLevelFailedDialog(2.0f);
		}
	}

	/// <summary>
	/// Stores this run's passed savepoints as active, with the last one as the spawn, then reloads,
	/// so the next run starts at the most recent totem with its coins. It needs at least one passed
	/// savepoint.
	/// </summary>
	void StartFromLastActivedTotem() {
		levelPrefs.activeSavepoints = new List<Savepoint>(passedSavepoints);
		levelPrefs.spawnSavepoint = passedSavepoints[passedSavepoints.Count - 1];
		
		GameSettings.settings.SaveLevelPreferences(levelPrefs, levelMap.levelID);
		
		Restart();
	}

	public void OnLevelFailedDialogCancelButton(GameObject dialog) {
		DialogManager.CloseDialog(dialog);
		Restart();
	}

	/// <summary>
	/// Restarts from a totem picked in the failed dialog. A purchased totem becomes the spawn at
	/// once, and the restart runs on dialog close with the elixir choice kept in startWithElixir.
	/// An unbought totem costs one crystal: a crystal in stock is spent right away; otherwise a
	/// purchase alert appears if the store can sell one, or a shop alert if it cannot.
	/// </summary>
	public void OnLevelFailedDialog_TotemSelected(MapPoint point, bool purchased, RectTransform rt, dialogs.Dialog_LevelFailed dialog) {
		
		var totemConstruction = levelMap.GetConstruction(point, ConstructionObject.Totem) as Totem;

		if (purchased) {
			levelPrefs.spawnSavepoint = levelPrefs.activeSavepoints.Find((sp) => {
				return sp.totemId == totemConstruction.id;
			});
			GameSettings.settings.SaveLevelPreferences(levelPrefs, levelMap.levelID);
			
			dialog.evDialogClosed += (obj) => {
				startWithElixir = player.HasUnusedElixir() && ((dialogs.Dialog_LevelFailed)obj).useElixir;
				Restart();
			};
			DialogManager.CloseDialog(dialog.gameObject);
		} else {

			// Spends one crystal and makes this run's passed savepoints active, with the chosen
			// totem as the spawn, then saves. It then flies the crystal icon onto the totem in the
			// dialog before closing it, which triggers the restart.
			Action takeCrystalAndAnimate = () => {
				Soomla.Store.StoreInventory.TakeItem("crystals", 1);
				
				levelPrefs.activeSavepoints = new List<Savepoint>(passedSavepoints);
				levelPrefs.spawnSavepoint = levelPrefs.activeSavepoints.Find((sp) => {
					return sp.totemId == totemConstruction.id;
				});

				GameSettings.settings.SaveLevelPreferences(levelPrefs, levelMap.levelID);
				
				
				RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, "BUY_TOTEM", GetTotemNumber(levelPrefs.spawnSavepoint).ToString(), -1, string.Empty, "crystal");
				
				dialog.evDialogClosed += (obj) => {
					startWithElixir = player.HasUnusedElixir() && ((dialogs.Dialog_LevelFailed)obj).useElixir;
					Restart();
				};
				
				alternativeTopPanelCrystalIcon.gameObject.SetActive(true);
				var iconTransform = alternativeTopPanelCrystalIcon.rectTransform;
				
				// A fresh Lerper moves x and y from the icon to the totem marker while z runs from
				// 0 to 1, shrinking the icon to 60%. When it finishes, the icon is reset and
				// hidden and the lerper is removed.
				var lerper = alternativeTopPanelCrystalIcon.gameObject.AddComponent<Lerper>();
				var from = new Vector3(iconTransform.position.x, iconTransform.position.y, 0f );
				var to = new Vector3(rt.position.x, rt.position.y, 1);
				var scale = iconTransform.localScale;
				
				lerper.Lerp( from, to, 4f, (Vector3 v, bool finished) => {
					iconTransform.position = new Vector3(v.x, v.y, iconTransform.position.z);
					iconTransform.localScale = Vector3.Lerp(scale, 0.6f * scale, v.z);
					
					if (finished) {
						dialog.UpdateTotemState(point, TotemState.Purchased);
						iconTransform.localScale = scale;
						iconTransform.position = from;
						alternativeTopPanelCrystalIcon.gameObject.SetActive(false);
						Destroy(lerper);

						DialogManager.CloseDialog(dialog.gameObject, 0.5f);
					}
				});
			};
			
			if (Soomla.Store.StoreInventory.GetItemBalance("crystals") > 0) {
				takeCrystalAndAnimate();
			} else {
				if (Soomla.Store.StoreInventory.CanAfford("crystals")) {
					var item = (Soomla.Store.PurchasableVirtualItem)Soomla.Store.StoreInfo.GetItemByItemId("crystals");
					var itemPrice = item.PurchaseType.GetPrice();
					
					DialogManager.CreateAlert(Localizer.LocalizedText("alert_buy_crystal_title"),
					                          string.Empty,
					                          itemPrice,
					                          dlg => {
						var alert = dlg.GetComponent<dialogs.Dialog_Alert>();
						alert.buttonType = dialogs.Dialog_Alert.ActionButtonType.Coins;
						alert.icon = alternativeTopPanelCrystalIcon.sprite;
						
						alert.alertCloseHandler = (dialogs.Dialog_Alert a, int buttonIndex) => {
							if (buttonIndex == 1)
							{
								// The handler removes itself on the first purchase carrying the
								// "crystal" payload, so the spend runs once; purchases with other
								// payloads pass through.
								Action<Soomla.Store.PurchasableVirtualItem, string> purchaseHandler = null;
								purchaseHandler = (_item, _payload) => {
									if (_payload == "crystal") {
										Soomla.Store.StoreEvents.OnItemPurchased -= purchaseHandler;
										
										takeCrystalAndAnimate();
									}
								};
								
								Soomla.Store.StoreEvents.OnItemPurchased += purchaseHandler;
								
								Soomla.Store.StoreInventory.BuyItem("crystals", "crystal");
							}
						};
						
						DialogManager.PresentDialog(dlg);
					});
				} else {
					if (Soomla.Store.StoreInventory.GetItemBalance("crystals") <= 0) {
						var title = Localizer.LocalizedText("alert_not_enough_crystals_title");
						var msg = Localizer.LocalizedText("alert_not_enough_crystals_msg");
						var buttonTitle = Localizer.LocalizedText("alert_not_enough_crystals_btn");
						
						DialogManager.Alert(title, msg, buttonTitle, (dialogs.Dialog_Alert alert, int buttonIndex) => {
							if (buttonIndex == 1) {
								DialogManager.PresentDialog(DialogManager.DialogType.Shop);
							}
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs every instruction stored on the cell, in list order. Cells without instructions are
	/// ignored.
	/// </summary>
	void ExecuteInstructions(MapPoint p) {
		var instructions = levelMap.instructions[p.x, p.y, p.floor];
		if (instructions != null) {
			instructions.ForEach((i) => ExecuteInstruction(i));
		}
	}
	
	/// <summary>
	/// Block instructions OR their bits into the mask, and unblock instructions clear them. For
	/// example, blocking Tap and then unblocking Tap leaves the mask as before. Other instruction
	/// types do nothing.
	/// </summary>
	void ExecuteInstruction(Instruction i) {
		var blockGesture = i as BlockGestures;
		if (blockGesture != null) {
			blockedGestures = blockedGestures | blockGesture.gestures;
			Debug.Log("Blocked gestures after block " + blockedGestures);
			return;
		}
		
		var unblockGesture = i as UnblockGestures;
		if (unblockGesture != null) {
			blockedGestures = blockedGestures & (~unblockGesture.gestures);
			Debug.Log("Blocked gestures after unblock " + blockedGestures);
			return;
		}
	}
	
	/// <summary>
	/// Runs on every player step. It executes cell instructions, updates progress, and starts a
	/// tutorial event on the cell or counts down a pending one. It also switches game mode when the
	/// cell asks for a different mode, and removes a hide group's tiles when the cell holds a Hide
	/// construction.
	/// </summary>
	void OnPlayerChangedPosition(WalkerScript w) {
		ExecuteInstructions(w.mapPoint);

		UpdateLevelProgress();
		
		var evt = levelMap.TutorialEventAtMapPoint(w.mapPoint);
		// Puddle events are started from OnMonsterChangedPosition instead. Other events reset the
		// countdown and start here.
		if (evt != null && ((TutorialEvent)evt).type != TutorialEventType.Puddle) {
			currentTutorialEventStopDistance = 0;
			StartCoroutine(BeginHandlingTutorialEvent((TutorialEvent)evt, false));
		} else if (currentTutorialEvent != null) {
			// A pending event stops the game when the countdown reaches 0. For example, a stop
			// distance of 3 fires on the third step after the trigger.
			currentTutorialEventStopDistance--;
			if (currentTutorialEventStopDistance == 0) {
				StartCoroutine(BeginHandlingTutorialEvent((TutorialEvent)currentTutorialEvent, true));
			}
		}
		
		var modeSwitch = levelMap.GameModeSwitchEventAtMapPoint(w.mapPoint);
		if (modeSwitch != null) {
			if (mode != ((GameModeSwitchEvent)modeSwitch).mode) {
				SwitchGameMode(((GameModeSwitchEvent)modeSwitch).mode);
			}
		}
		
		if (levelMap.constructions[w.mapPoint.x, w.mapPoint.y, w.mapPoint.floor] != null) {
			if (levelMap.constructions[w.mapPoint.x, w.mapPoint.y, w.mapPoint.floor].type == ConstructionObject.Hide) {
				// HideGroup returns the cells whose tile objects are destroyed here.
				var tilesToDestroy = levelMap.HideGroup(((Hide)levelMap.constructions[w.mapPoint.x, w.mapPoint.y, w.mapPoint.floor]).group);
				foreach (var point in tilesToDestroy) {
					DestroyObject(tiles[point.x, point.y, point.floor].gameObject);
				}
			}
		}
	}

	void OnMonsterChangedPosition(WalkerScript w) {
		var evt = levelMap.TutorialEventAtMapPoint(w.mapPoint);
		if (evt != null && ((TutorialEvent)evt).type == TutorialEventType.Puddle) {
			currentTutorialEventStopDistance = 0;
			StartCoroutine(BeginHandlingTutorialEvent((TutorialEvent)evt, false));
		}
	}
	
	/// <summary>
	/// Magic platform ride. When the player reaches a platform tile's centre below speed 4, the
	/// monster and player stop and the player is parented to the tile, which the tile's Mover
	/// carries to the platform's destination. On arrival the map tile is moved, the player is
	/// unparented, placed there and walks the exit direction, and the monster resumes chasing from
	/// the same cell.
	/// </summary>
	void OnPlayerEnterTileCenter(WalkerScript w) {
		var point = player.mapPoint;
		var floorTile = levelMap.floor[point.x, point.y, point.floor];
		if (floorTile == null || floorTile.type != FloorTileType.MagicPlatform) {
			return;
		}
		
		if (player.GetSpeed() < 4) {
			monster.StopWalking();
			monster.StopChasing();
			
			player.StopWalking();
			var tile = GetTileAtPosition(point.x, point.y, point.floor);
			var platform = floorTile as MagicPlatform;
			
			var oldparent = player.transform.parent;
			player.transform.parent = tile.transform;

			var mover = tile.GetComponent<Mover>();
			mover.from = tile.transform.localPosition;

			var dst = levelMap.FindDestinationPointForPlatform(tile.mapPoint, platform);
			
			// A platform that has no destination throws.
			if (dst == null) {
				throw new SystemException();
			}
			
			// The Mover target is given in the tile's local space, converted from the
			// destination's world position.
			mover.to = tile.transform.InverseTransformVector(MapPointToWorld((MapPoint)dst));
			mover.evMoverStopped += (Mover m) => {
				levelMap.MoveFloorTile(tile.mapPoint, (MapPoint)dst);
				player.transform.parent = oldparent;
				player.MoveTo((MapPoint)dst);
				player.WalkTo(platform.directionOnExit);
				
				monster.MoveTo((MapPoint)dst);
				monster.prey = player;
				monster.StartChasing();
			};
			mover.Move();
		}
	}
	
	/// <summary>
	/// Records a savepoint for this totem with the current heading and coins, unless an equal one
	/// is already recorded. The spawn totem stops there. Any other totem not yet active is marked
	/// active on the progress bar and lit.
	/// </summary>
	void OnPlayerPassingTotem(Player p, GameObject savepoint) {
		var totemScript = savepoint.GetComponent<TotemScript>();
		var totem = (Totem) levelMap.GetConstruction (totemScript.mapPoint, ConstructionObject.Totem);
		
		var sp = new Savepoint(totem.id, player.direction);
		sp.coins = gatheredUnsavedCoins;
		
		if (!passedSavepoints.Contains(sp)) {
			passedSavepoints.Add(sp);
		}

		if (totemScript.mapPoint == levelMap.playerSpawnPoint) {
			return;
		}

		var contained = false;
		foreach (var activeSavepoint in levelPrefs.activeSavepoints) {
			if (activeSavepoint.totemId == totem.id) {
				contained = true;
				break;
			}
		}
		
		if (!contained) {
			progressPanel.UpdateTotemState(totemScript.mapPoint, TotemState.Active);
			
			totemScript.FireUp();
		}
	}
	
	void SwitchGameMode(GameMode newMode) {
		if (newMode == GameMode.ClassicRunner) {
			SwitchToClassicRunnerMode();
		} else {
			SwitchToIsometricRunnerMode();
		}
	}

	/// <summary>
	/// Classic mode multiplies player speed by 1.3 and turns off diagonal swipes. Isometric mode
	/// divides by 1.3, so switching there and back restores the speed, for example 5 to 6.5 and
	/// back to 5.
	/// </summary>
	void SwitchToClassicRunnerMode() {
		mode = GameMode.ClassicRunner;
		player.speed *= 1.3f;
		
		Camera.main.GetComponent<SuperCoolCamera>().SwitchToClassicRunnerMode();
		
		GetComponentInChildren<GestureRecognizer>().diagonalSwipeMode = false;
	}
	
	void SwitchToIsometricRunnerMode() {
		mode = GameMode.IsometricRunner;
		player.speed /= 1.3f;
		Camera.main.GetComponent<SuperCoolCamera>().SwitchToIsometricRunnerMode();
		
		GetComponentInChildren<GestureRecognizer>().diagonalSwipeMode = true;
	}
	
    /// <summary>
    /// Triggers a tutorial event and blocks it in preferences, so later triggers no longer stop
    /// time. A blocked event, or one with a stop distance, only arms the countdown and shows a hint
    /// without text. Otherwise, or when forceStop is set, time is slowed to 0 (0.2 for puddles)
    /// before the hint with text appears.
    /// </summary>
    IEnumerator BeginHandlingTutorialEvent(TutorialEvent ev, bool forceStop = false) {
		bool skipEvent = false;
		if (skipEvent) {
			yield break;
		}

		bool stop = true;
		if (!forceStop) {
			if (levelPrefs.TutorialEventBlocked(ev.type) || ev.stopDistance != 0) {
				stop = false;
				
				if(!levelPrefs.TutorialEventBlocked(ev.type)) {
					currentTutorialEventStopDistance = ev.stopDistance;
				} else {
					currentTutorialEventStopDistance = -1;
				}
			}
		}
		levelPrefs.BlockTutorialEvent(ev.type);
		GameSettings.settings.SaveLevelPreferences(levelPrefs, levelMap.levelID);
		currentTutorialEvent = ev;
		
		if (stop) {
			float endTimescale = 0.0f;
			if (ev.type == TutorialEventType.Puddle) {
				endTimescale = 0.2f;
			}
			
			float step = 0.05f;
			if (ev.type == TutorialEventType.Spikes) {
				step = 0.5f;
			}
			
			// Time scale drops by one step per frame and is clamped to the target. For example,
			// from 1.0 with a step of 0.05 it reaches 0 after 20 frames; spikes use 0.5 and reach
			// 0 in two frames.
			while(true) {
				float ts = Time.timeScale - step;
				if (ts < endTimescale) {
					ts = endTimescale;
				}
				Time.timeScale = ts;
				yield return new WaitForEndOfFrame();
				
				if (Time.timeScale == endTimescale) {
					break;	
				}
			}
			
			var fov = this.mainCamera.fieldOfView;
			Lerper cameraLerper = null;
			
			// For a puddle, the field of view zooms to 35 over one real-time second, so it runs
			// while time is slowed. After 64 more frames time is frozen completely.
			if (ev.type == TutorialEventType.Puddle) {
				cameraLerper = gameObject.AddComponent<Lerper>();
				cameraLerper.realTimeMode = true;
				cameraLerper.Lerp(new Vector3(fov, 0, 0), new Vector3(35.0f, 0, 0), 1.0f, (Vector3 val, bool finished) => {
					this.mainCamera.fieldOfView = val.x;
					if (finished) {
						Destroy(cameraLerper);
						cameraLerper = null;
					}
				});
				while(cameraLerper != null) {
					yield return 0;	
				}
				
				for (int i = 64; i > 0; i--) {
					yield return new WaitForEndOfFrame();
				}
				Time.timeScale = 0.0f;
			}
			
			// Jump and spikes events teach a tap; every other event teaches a swipe in the event's
			// direction.
			if (ev.type == TutorialEventType.Jump || ev.type == TutorialEventType.Spikes) {
				tutorial.ShowFingerTapAnimation(TextForTutorialEvent(ev.type));
			} else {
				tutorial.ShowSwipeAnimation(ev.swipeDirection, TextForTutorialEvent(ev.type));
			}
		} else if (ev.type == TutorialEventType.Spikes) {
			tutorial.ShowFingerTapAnimation(null);
		} else {
			tutorial.ShowSwipeAnimation(ev.swipeDirection);
		}
	}
	
	/// <summary>
	/// Maps an event type to its localized hint text. A type with no case looks up the empty key.
	/// </summary>
	string TextForTutorialEvent(TutorialEventType evtype) {
		var key = string.Empty;
		
		switch(evtype) {
		case TutorialEventType.Breakthrough:
			key = "tutorial_breakthrough";
			break;
		case TutorialEventType.ChangeLane:
			key = "tutorial_change_lane";
			break;
		case TutorialEventType.Jump:
			key = "tutorial_jump_coins";
			break;
		case TutorialEventType.Puddle:
			key = "tutorial_puddle";
			break;
		case TutorialEventType.Shoot:
			key = "tutorial_shoot";
			break;
		case TutorialEventType.Spikes:
			key = "tutorial_jump_spikes";
			break;
		case TutorialEventType.Turn:
			key = "tutorial_turn";
			break;
		case TutorialEventType.Arch:
			key = "tutorial_arch";
			break;
		}
			
		return Localizer.LocalizedText(key);
	}
	
	/// <summary>
	/// Ends the current event. A puddle event zooms the camera back to 50 in real time; then normal
	/// time is restored and the tutorial and its arrow are hidden.
	/// </summary>
	void FinishHandlingTutorialEvent() {
		if (currentTutorialEvent != null && ((TutorialEvent)currentTutorialEvent).type == TutorialEventType.Puddle) {
			var fov = this.mainCamera.fieldOfView;
			Lerper cameraLerper = null;
			cameraLerper = gameObject.AddComponent<Lerper>();
			cameraLerper.realTimeMode = true;
			cameraLerper.Lerp(new Vector3(fov, 0, 0), new Vector3(50.0f, 0, 0), 1.0f, (Vector3 val, bool finished) => {
			    this.mainCamera.fieldOfView = val.x;
				if (finished) {
					Destroy(cameraLerper);
					cameraLerper = null;
				}
			});
		}
		
		currentTutorialEvent = null;
		Time.timeScale = 1;
		tutorial.Hide();
		
		if (currentTutorialArrow != null) {
			currentTutorialArrow.SetActive(false);
		}
	}
	
	/// <summary>
	/// Direct lookups into the per-cell arrays; coordinates outside the map size throw.
	/// </summary>
	public Tile GetTileAtPosition(int x, int y, int floor) {
		return tiles[x, y, floor];
	}
	
	public FloorTile GetTileTypeAtPosition(int x, int y, int floor) {
		return levelMap.floor[x, y, floor];
	}
	
	public Transform GetConstructionTransformAtPosition(int x, int y, int floor) {
		return constructions[x, y, floor];
	}
	
	/// <summary>
	/// Forward swipe action. On boss levels it always shoots. Otherwise it scans ahead to the first
	/// construction with an Obstacle and acts by its destruction method: Shoot fires if the gun is
	/// loaded and breaks through if not, SlideUnder slides, and anything else, or no obstacle,
	/// breaks through.
	/// </summary>
	void ResolveForwardSwipe() {
		if (levelMap.bosses != null) {
			player.ShootForward(true);
			return;
		}
		
		var dm = Obstacle.DestructionMethod.BreakThrough;
		
		var ptr = player.mapPoint;
		// The scan stops when GetNextWalkablePoint no longer moves or when an Obstacle is found.
		// Constructions without an Obstacle are passed over.
		while(true) {
			var nxt = levelMap.GetNextWalkablePoint(ptr, player.direction);
			if (ptr != nxt) {
				ptr = nxt;
				var construction = constructions[ptr.x, ptr.y, ptr.floor];
				if (construction == null) {
					continue;
				}
				var obstacle = construction.GetComponent<Obstacle>();
				if (obstacle == null) {
					obstacle = construction.GetComponentInChildren<Obstacle>();
					if (obstacle == null) {
						continue;
					}
				}
				dm = obstacle.GetDestructionMethod();
			}
			break;
		}
		
		if (dm == Obstacle.DestructionMethod.Shoot) {
			if (player.IsGunLoaded()) {
				player.ShootForward();
			} else {
				player.BreakThrough();
			}
		} else if (dm == Obstacle.DestructionMethod.SlideUnder) {
			player.SlideDown();
		} else if (dm == Obstacle.DestructionMethod.JumpOver) {
			player.BreakThrough();
		} else {
			player.BreakThrough();
		}
	}
	
	/// <summary>
	/// Pans the camera opposite to the drag, 0.01 world units per unit of delta, in the XZ plane.
	/// </summary>
	public void OnDragGesture(Vector2 delta)
	{
		Camera.main.transform.localPosition -= 0.01f * new Vector3(delta.x, 0, delta.y);
	}
	
	/// <summary>
	/// Turns a gesture into an action relative to the player's heading. Input is ignored before the
	/// player exists or starts moving, and while a tutorial is slowing time, meaning the scale is
	/// strictly between 0 and 1.
	/// </summary>
	public void OnUserGesture(Gesture gesture) {
		if (player == null) {
			return;
		}
		
		if (player.direction == MovementDirection.None) {
			return;
		}
		
		if (Time.timeScale != 0.0f && Time.timeScale != 1.0f && currentTutorialEvent != null) {
			return;
		}
		
		MovementDirection direction = MovementDirection.None;
		switch (gesture) 
		{
			case Gesture.SwipeLeft:
			// The swipe that matches the tutorial completes it and is also applied. A non-matching
			// swipe while time is slowed leaves direction as None.
			if (currentTutorialEvent != null) {
				var evt = (TutorialEvent)currentTutorialEvent;
				if (evt.swipeDirection == MovementDirection.Left) {
					FinishHandlingTutorialEvent();
				} else if (Time.timeScale < 1.0f) {
					break;
				} 
			}
			direction = MovementDirection.Left;
			break;
			
		case Gesture.SwipeRight:
			if (currentTutorialEvent != null) {
				var evt = (TutorialEvent)currentTutorialEvent;
				if (evt.swipeDirection == MovementDirection.Right) {
					FinishHandlingTutorialEvent();
				} else if (Time.timeScale < 1.0f) {
					break;
				}
			}
			direction = MovementDirection.Right;
			break;
			
		case Gesture.SwipeDown:
			if (currentTutorialEvent != null) {
				var evt = (TutorialEvent)currentTutorialEvent;
				if (evt.swipeDirection == MovementDirection.Down) {
					FinishHandlingTutorialEvent();
				} else if (Time.timeScale < 1.0f) {
					break;
				}
			}
			direction = MovementDirection.Down;
			break;
			
		case Gesture.SwipeUp:
			if (currentTutorialEvent != null) {
				var evt = (TutorialEvent)currentTutorialEvent;
				if (evt.swipeDirection == MovementDirection.Up) {
					FinishHandlingTutorialEvent();
				} else if (Time.timeScale < 1.0f) {
					break;
				}
			}
			direction = MovementDirection.Up;
			break;

		case Gesture.HoldDownStart:
			break;

		case Gesture.HoldDownEnd:
			break;
			
		// A tap finishes a jump or spikes tutorial, then jumps unless taps are blocked.
		case Gesture.Tap:
			if (currentTutorialEvent != null) {
				var evt = (TutorialEvent)currentTutorialEvent;
				if (evt.type == TutorialEventType.Jump || evt.type == TutorialEventType.Spikes) {
					FinishHandlingTutorialEvent();
				} else if (Time.timeScale < 1.0f) {
					break;
				}
			}
			if ((blockedGestures & Gestures.GestureTap) == 0) {
				player.Jump();
			}
			break;

		default:
			direction = MovementDirection.None;
			break;
		}
		
		// Classic mode reads swipes in screen terms: up acts forward, left and right change lanes,
		// and down shoots backward.
		if (direction != MovementDirection.None && mode == GameMode.ClassicRunner) {
			if (direction == MovementDirection.Up) {
				ResolveForwardSwipe();
			} else if (direction == MovementDirection.Left) {
				player.TryChangeLaneLeft();
			} else if (direction == MovementDirection.Right) {
				player.TryChangeLaneRight();
			} else if (direction == MovementDirection.Down) {
				player.ShootBackward();
			}

			return;
		}
		
		// Isometric mode reads swipes relative to the heading. A swipe along it acts forward and a
		// swipe against it shoots backward; sideways swipes turn. The first four pairs turn left,
		// for example heading Up and swiping Left, and the last four turn right, for example
		// heading Up and swiping Right, each checked against its blocked-gesture bit.
		if (direction != MovementDirection.None) {
			if (direction == player.direction) {
				if ((blockedGestures & Gestures.GestureSwipeForward) == 0)
				{
					ResolveForwardSwipe();
				}
			} else if (direction.opposite() == player.direction) {
				if ((blockedGestures & Gestures.GestureSwipeBack) == 0)
				{
					player.ShootBackward();
				}
			} else if (direction == MovementDirection.Left && player.direction == MovementDirection.Up) {
				if ((blockedGestures & Gestures.GestureSwipeLeft) == 0)
				{
					player.TryTurnLeft();
				}
			} else if (direction == MovementDirection.Up && player.direction == MovementDirection.Right) {
				if ((blockedGestures & Gestures.GestureSwipeLeft) == 0)
				{
					player.TryTurnLeft();
				}
			} else if (direction == MovementDirection.Right && player.direction == MovementDirection.Down) {
				if ((blockedGestures & Gestures.GestureSwipeLeft) == 0)
				{
					player.TryTurnLeft();
				}
			} else if (direction == MovementDirection.Down && player.direction == MovementDirection.Left) {
				if ((blockedGestures & Gestures.GestureSwipeLeft) == 0)
				{
					player.TryTurnLeft();
				}
			} else if (direction == MovementDirection.Up && player.direction == MovementDirection.Left) {
				if ((blockedGestures & Gestures.GestureSwipeRight) == 0)
				{
					player.TryTurnRight();
				}
			} else if (direction == MovementDirection.Right && player.direction == MovementDirection.Up) {
				if ((blockedGestures & Gestures.GestureSwipeRight) == 0)
				{
					player.TryTurnRight();
				}
			}else if (direction == MovementDirection.Down && player.direction == MovementDirection.Right) {
				if ((blockedGestures & Gestures.GestureSwipeRight) == 0)
				{
					player.TryTurnRight();
				}
			}else if (direction == MovementDirection.Left && player.direction == MovementDirection.Down) {
				if ((blockedGestures & Gestures.GestureSwipeRight) == 0)
				{
					player.TryTurnRight();
				}
			}
		}
	}
	
	/// <summary>
	/// Boss wave coroutine. It resets the boss list and spawns the first boss, then every
	/// spawnInterval seconds spawns another on a random tile until the total has been spawned.
	/// Turns are skipped while the maximum number of bosses is alive, and spawning ends if the
	/// player dies.
	/// </summary>
	IEnumerator SpawnBossMonsters(Action<MonsterBoss> onFirstMonsterBirth, bool firstMonsterInstantBirth = false) {
		bosses = new List<MonsterBoss>(levelMap.bosses.Value.max);
		numberOfSpawnedBosses = 0;
		// The first boss spawns three cells ahead of the spawn point along the spawn direction.
		SpawnBoss(levelMap.playerSpawnPoint.Next(levelMap.playerSpawnDirection, 3), onFirstMonsterBirth, firstMonsterInstantBirth);
		var tilesList = new List<Tile>();

		for (int f = 0; f < levelMap.size.floors; f++) {
			for (int y = 0; y < levelMap.size.height; y++) {
				for (int x = 0; x < levelMap.size.width; x++) {
					if (tiles[x, y, f] != null) {
						tilesList.Add(tiles[x, y, f]);
					}		
				}
			}
		}
		
		while(numberOfSpawnedBosses < levelMap.bosses.Value.total) {
			yield return new WaitForSeconds(levelMap.bosses.Value.spawnInterval);
			if (player.dead) {
				yield break;
			}
			
			// A skipped turn still waits a full interval before the next attempt.
			if (bosses.Count >= levelMap.bosses.Value.max) {
				continue;
			}
			SpawnBoss(tilesList);
		}
	}
	
	/// <summary>
	/// Picks random tiles up to 1000 times, looking for an empty cell whose shortest path to the
	/// player has at least 6 steps. If none qualifies, no boss is spawned this turn.
	/// </summary>
	void SpawnBoss(List<Tile> availableTiles) {
		int cnt = 1000; //try 1000 times to create a boss instance
		
		while(cnt-- > 0) {
			int index = UnityEngine.Random.Range(0, availableTiles.Count);
			Tile t = availableTiles[index];
			
			if (levelMap.constructions[t.mapPoint.x, t.mapPoint.y, t.mapPoint.floor] != null) {
				continue;
			}
			
			var path = levelMap.ShortestPath(t.mapPoint, player.mapPoint);
			if (path == null || path.Count < 6) {
				continue; // this path is too short
			}
			
			SpawnBoss(t.mapPoint, null);
			break;
		}
	}
	
	/// <summary>
	/// Creates a boss on point with the player as its prey and the player's speed. When it is born
	/// it starts chasing, gets an off-screen indicator under UI/Game, and calls onBirth. Each call
	/// counts toward numberOfSpawnedBosses.
	/// </summary>
	void SpawnBoss(MapPoint point, Action<MonsterBoss> onBirth, bool instantBirth = false) {
		var monsterO = Instantiate(monsterBossPrefab, new Vector3(0, 
		                                                      monsterBossPrefab.transform.position.y, 
		                                                      0), 
		                           monsterBossPrefab.transform.rotation) as GameObject;
		monsterO.transform.SetParent(GameObject.Find("Root").transform);
		
		var boss = monsterO.GetComponent<MonsterBoss>();
		boss.evMonsterBossPassedAway += OnMonsterBossPassedAway;
		boss.MoveTo(point);
		
		boss.prey = player;
		boss.evMonsterBossBorn += (MonsterBoss obj) => {
			boss.StartChasing();
		};
		boss.evMonsterBossBorn += (MonsterBoss obj) => {
			var hiddenMonsterIndicatorO = Instantiate(hiddenMonsterIndicator, Vector3.zero, Quaternion.identity) as GameObject;
			HiddenMosterIndicator indicator = hiddenMonsterIndicatorO.GetComponent<HiddenMosterIndicator>();
			indicator.worldCamera = mainCamera; indicator.uiCamera = uiCamera;
			indicator.monster = boss; indicator.player = player;
			indicator.transform.SetParent(GameObject.Find("UI/Game").transform);
			if (onBirth != null) {
				onBirth(obj);
			}
		};
		
		boss.speed = this.player.speed;
		boss.speedUpDelay = levelMap.bosses.Value.speedupDelay;
		
		bosses.Add(boss);
		boss.ShowBirth(instantBirth);
		numberOfSpawnedBosses++;
	} 
	
	/// <summary>
	/// Counts a kill and drops coinsMin to coinsMax - 1 coins around the boss, since Unity's
	/// integer Range excludes its maximum. When all bosses of the total are dead, the level ends
	/// like the exit handler but leaves level preferences untouched.
	/// </summary>
	void OnMonsterBossPassedAway(MonsterBoss boss) {
		numberOfKilledBosses++;
		
		UpdateKilledBossesCounter();
		
		bosses.Remove(boss);
		DropCoins(boss.mapPoint, UnityEngine.Random.Range(levelMap.bosses.Value.coinsMin, levelMap.bosses.Value.coinsMax));
		
		if (numberOfKilledBosses == levelMap.bosses.Value.total) {
			//level is over
			player.StopWalking();
			StopCoroutine("SpawnBossMonsters");
			if (levelStopped) {
				return;
			}
			levelStopped = true;
			
			Soomla.Store.StoreInventory.GiveItem("currency_coins", gatheredUnsavedCoins);
			
			Progress gameProgress = GameSettings.settings.LoadGameProgress();
			
			DialogManager.CreateDialog(DialogManager.DialogType.LevelCleared, dialog => {
				var c = dialog.GetComponent<dialogs.Dialog_LevelCleared>();
				c.SetReward(gatheredUnsavedCoins);
				c.evLevelClearedDialog_NextLevel += OnLevelClearedNextLevelButton;
				c.evLevelClearedDialog_RestartLevel += OnLevelClearedReplayButton;
				DialogManager.PresentDialog(dialog, 1f);
			});

			try {
				gameProgress.MoveToNextLevel();
			} catch (Progress.NoMoreLevelsException)
			{
		 		//Пользователь дошел до конца игры. Пока прсто игнорируем.
			}
			
			GameSettings.settings.SaveGameProgress(gameProgress);
			RAnalytics.SendStage(GameSettings.settings.lastOpenedLevel, "lvl_finished_" + levelMap.levelID);
			RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, "FINISH_LEVEL", levelMap.levelID, gatheredUnsavedCoins);
		}
	}
	
	/// <summary>
	/// Breadth-first rings from p on floor 0. Each pass drops coins on the free cells at the
	/// current distance, then labels unvisited walkable neighbours with the next distance. For
	/// example, cnt 3 with the boss cell free drops one coin there and two on cells at distance 1.
	/// </summary>
	void DropCoins(MapPoint p, int cnt) {
		if (cnt == 0) {
			return;
		}
		int[,] metrics = new int[levelMap.size.width, levelMap.size.height];
		for (int i = 0; i < levelMap.size.height; i++) {
			for (int j = 0; j < levelMap.size.width; j++) {
				metrics[j, i] = -1;
			}
		}

		// -1 marks an unvisited cell and 0 marks the start.
		metrics[p.x, p.y] = 0;
		
		int value = 0;
		while(true) {
			List<MapPoint> neighbours = new List<MapPoint>();
			for (int i = 0; i < levelMap.size.height; i++) {
				for (int j = 0; j < levelMap.size.width; j++) {
					if (metrics[j, i] == value) {
						neighbours.Add(new MapPoint(j, i, 0));
					}
				}
			}
			// No cells left to reach: the remaining coins are not dropped.
			if (neighbours.Count == 0) {
				break;
			}
			
			foreach (var neighbour in neighbours) {
				if (constructions[neighbour.x, neighbour.y, neighbour.floor] != null) {
					continue;
				}
				DropCoin(neighbour);
				cnt--;
				if (cnt == 0) {
					break;
				}
			}
			
			if (cnt == 0) {
				break;
			}
			
			value++;
			
			foreach (var node in neighbours) {
				MapPoint left = node.Next(MovementDirection.Left, 1);
				if (levelMap.IsWalkablePoint(left) && metrics[left.x, left.y] == -1) {
					metrics[left.x, left.y] = value;
				}
				
				MapPoint up = node.Next(MovementDirection.Up, 1);
				if (levelMap.IsWalkablePoint(up) && metrics[up.x, up.y] == -1) {
					metrics[up.x, up.y] = value;
				}
				
				MapPoint right = node.Next(MovementDirection.Right, 1);
				if (levelMap.IsWalkablePoint(right) && metrics[right.x, right.y] == -1) {
					metrics[right.x, right.y] = value;
				}
				
				MapPoint down = node.Next(MovementDirection.Down, 1);
				if (levelMap.IsWalkablePoint(down) && metrics[down.x, down.y] == -1) {
					metrics[down.x, down.y] = value;
				}
			}
		}
	}

	/// <summary>
	/// Places a coin 0.5 below the prefab's height on the cell and registers it in constructions,
	/// so later drops skip that cell.
	/// </summary>
	void DropCoin(MapPoint p) {
		var o = Instantiate(coinPrefab, new Vector3(p.x, coinPrefab.transform.position.y + p.floor * floorHeight - 0.5f, p.y), Quaternion.identity) as GameObject;
		var constructionsTransform = GameObject.Find("Constructions").transform;
		o.transform.SetParent(constructionsTransform);
		o.GetComponent<MapObject>().mapPoint = p;
		constructions[p.x, p.y, p.floor] = o.GetComponent<Transform>();
	}
	
	/// <summary>
	/// Editor reload: clears the stored active savepoints, remembers the typed URL for the next
	/// Start, and reloads the scene.
	/// </summary>
	public void ReloadLevel() {
		if (levelPrefs != null) {
			levelPrefs.activeSavepoints = null;
			GameSettings.settings.SaveLevelPreferences(levelPrefs, levelMap.levelID);
		}

		PlayerPrefs.SetString("levelUrl", levelUrlInput.text);
		
		ScenesTransitionScript.SwitchToScene("Level");
	}
	
	/// <summary>
	/// Downloads the level text and builds the level from it once the request finishes.
	/// </summary>
	IEnumerator LoadLevelFromURL(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		CreateLevelFromJSONText(www.text);
	}	
	
	public void LoadMapScene() {
		ScenesTransitionScript.SwitchToScene("Map");
	}

	/// <summary>
	/// Start resets gamePaused. The mode is set to isometric in Start and changes only through the
	/// two mode-switch methods.
	/// </summary>
	public bool gamePaused { get; private set; }
	public GameMode mode { get; private set; }

	/// <summary>
	/// Pauses with the dialog when the app goes to the background and the game is not already
	/// paused.
	/// </summary>
	public void OnApplicationPause(bool pausing) {
		if (pausing && !gamePaused) {
			PauseGame();
		}
	}
	
	public void PauseGame() {
		PauseGame(true);
	}

	/// <summary>
	/// Pauses only while the player is walking. It stops time and can show the pause dialog, whose
	/// resume and home events call ResumeGame and LoadMapScene.
	/// </summary>
	public void PauseGame(bool usePauseDialog) {
		if (!player.IsWalking()) {
			return;
		}
		
		if (usePauseDialog) {
			DialogManager.CreateDialog(DialogManager.DialogType.GamePaused, dialog => {
				var d = dialog.GetComponent<dialogs.Dialog_PausedGame>();
				d.evPausedGameDialog_ShouldUnpauseGame += ResumeGame;
				d.evPausedGameDialog_ShouldGoHome += delegate { LoadMapScene(); };
		        Progress gameProgress = GameSettings.settings.LoadGameProgress();
				d.homeButton.gameObject.SetActive(!gameProgress.IsFirstLevel(levelMap.levelID));
				DialogManager.PresentDialog(dialog);
			});
		}
		
		gamePaused = true;
		Time.timeScale = 0;
	}
	
	/// <summary>
	/// Closes the pause dialog and shows a 3-second countdown; only when the countdown fires are
	/// time and the pause flag restored. The handler unsubscribes itself, so it runs once.
	/// </summary>
	public void ResumeGame(GameObject pauseDialog) {
		if (pauseDialog != null) {
			DialogManager.CloseDialog(pauseDialog);
		}
		
		DialogManager.CreateDialog(DialogManager.DialogType.CountDown, dialog => {
			var countDown = dialog.GetComponent<dialogs.Dialog_CountDown>();
			countDown.seconds = 3;
			Action<GameObject> countDownHandler = null;
			countDownHandler = (obj) => {
				countDown.evCountDownDialog_CounterFired -= countDownHandler;
				DialogManager.CloseDialog(dialog);
				gamePaused = false;
				Time.timeScale = 1;
			};
			countDown.evCountDownDialog_CounterFired += countDownHandler;
			DialogManager.PresentDialog(dialog);
		});
	}
	
	/// <summary>
	/// Converts a map cell to world space: x stays x, the map y becomes world z, and the floor
	/// times 2.5 becomes the height.
	/// </summary>
	public static Vector3 MapPointToWorld(MapPoint mp)
	{
		return new Vector3(mp.x, mp.floor * 2.5f, mp.y);
	}

	public static Vector2 MapPointTo2DWorld(MapPoint mp)
	{
		return new Vector2(mp.x, mp.y);
	}
	
	/// <summary>
	/// Inverse of MapPointToWorld, rounding x and z to the nearest cell for non-negative values.
	/// For example, (3.6, 2.5, 1.4) maps to the cell (4, 1) on floor 1.
	/// </summary>
	public static MapPoint WorldPointToMap(Vector3 p) {
		return new MapPoint((int)(p.x + 0.5f), (int)(p.z + 0.5f), (int)(p.y / 2.5f));
	}
}
