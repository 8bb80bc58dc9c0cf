// The end of a level: cleared (reward, coins, progress, rate-us, next / replay) and
// failed (the failure dialog's totems and how a restart from one is paid; the first level; tutorials).
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Plays levels the way a player starts them: boot, then the Preloader's game button.</summary>
public abstract class LevelTest : GameTest {
	/// <summary>A straight run past totems 1 (spawn) and 2 off the end of the floor; the exit is up a side way.
	/// An empty last column keeps the fall inside the map.</summary>
	protected const string FallSheet = "settings(levelID={0})\n" +
		",,,,exit; tile_wood_1,,,\n" +
		",,,,tile_wood_1,,,\n" +
		"start(direction=right); tile_wood_1; totem_1(id=1),tile_wood_1,tile_wood_1,tile_wood_1; totem_1(id=2),tile_wood_1,tile_wood_1,tile_wood_1,\n";
	/// <summary>The same run into spikes after totem 2.</summary>
	protected const string SpikesSheet = "settings(levelID={0})\n" +
		",,,,exit; tile_wood_1,,,\n" +
		",,,,tile_wood_1,,,\n" +
		"start(direction=right); tile_wood_1; totem_1(id=1),tile_wood_1,tile_wood_1,tile_wood_1; totem_1(id=2),tile_wood_1,tile_wood_1; spikes,tile_wood_1,\n";
	/// <summary>A short straight run to the exit.</summary>
	protected const string ExitSheet = "settings(levelID={0})\n" +
		"start(direction=right); tile_wood_1; totem_1(id=1),tile_wood_1,tile_wood_1; coin,tile_wood_1; coin,exit; tile_wood_1,\n";

	/// <summary>Boots, makes levelID the current level, puts its sheet (if given) in persistent data
	/// as the config update does, lets prepare change the saved state, and presses the game button.</summary>
	protected void StartLevel(string levelID, string sheet = null, string lastOpened = null, System.Action prepare = null) {
		Open("Bootstrap");
		Assert.True(RunUntil(() => GameObject.Find("Root/Canvas/Game Button") != null && Soomla.Store.SoomlaStore.Initialized, 10));
		if (sheet != null) {
			string dir = Path.Combine(data, "data", "levels");
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "level_" + levelID + ".csv"), string.Format(sheet, levelID));
		}
		Progress p = GameSettings.settings.LoadGameProgress();
		p.currentLevel = levelID;
		p.lastOpenedLevel = lastOpened ?? levelID;
		GameSettings.settings.SaveGameProgress(p);
		if (prepare != null) {
			prepare();
		}
		Do("click Root/Canvas/Game Button");
		Assert.True(RunUntil(() => Level != null && Hero != null, 10));
	}

	protected static LevelScript Level { get { return Object.FindObjectOfType<LevelScript>(); } }
	protected static Player Hero { get { return Object.FindObjectOfType<Player>(); } }

	/// <summary>The dialog under the Level's dialog canvas, when shown.</summary>
	protected static GameObject Shown(string dialog) {
		GameObject go = GameObject.Find("UI/Dialogs/" + dialog + "(Clone)");
		return go != null && go.activeInHierarchy ? go : null;
	}

	protected bool WaitShown(string dialog, float seconds = 10) {
		return RunUntil(() => Shown(dialog) != null, seconds);
	}

	/// <summary>Waits for the Level scene to be loaded again and its hero placed.</summary>
	protected bool WaitRestart(LevelScript old, float seconds = 10) {
		return RunUntil(() => Level != null && Level != old && Hero != null, seconds);
	}

	protected static MapPoint TotemPoint(int id) {
		return LevelScript.levelMap.totems[id].position;
	}

	protected static LevelPrefs Prefs(string levelID) {
		return GameSettings.settings.LoadLevelPreferences(levelID);
	}

	protected static int Balance(string item) {
		return Soomla.Store.StoreInventory.GetItemBalance(item);
	}
}

public class LevelEndTests : LevelTest {
	const string FailedBar = "UI/Dialogs/Dialog_LevelFailed(Clone)/Window/Progress Bar/";

	[Fact]
	public void ClearingTheFirstLevelCreditsCoinsAndOpensTheNext() {
		StartLevel("0");
		Do("wait 5", "swipe up-left");
		Assert.True(WaitShown("Dialog_LevelCleared"));
		Assert.Equal("+ 4", GameObject.Find("UI/Dialogs/Dialog_LevelCleared(Clone)/Window/Reward Label").GetComponent<Text>().text);
		Assert.False(GameObject.Find("UI/Dialogs/Dialog_LevelCleared(Clone)/Window/Buttons/Restart") != null, "no replay in the tutorial level");
		Assert.Equal(4, Balance("currency_coins"));
		Progress p = GameSettings.settings.LoadGameProgress();
		Assert.Equal(new[] { "1", "1" }, new[] { p.currentLevel, p.lastOpenedLevel });
		Assert.True(p.newLevelOpenedFlag);
		Do("click UI/Dialogs/Dialog_LevelCleared(Clone)/Window/Buttons/Next");
		Assert.True(RunUntil(() => Object.FindObjectOfType<map.MapSceneScript>() != null, 10));
	}

	[Theory]
	[InlineData("2", "2", 1, "3")] // a listed level cleared as the newest: rate-us scheduled, level 3 opened
	[InlineData("2", "3", 0, "3")] // an older level again: nothing scheduled, nothing more opened
	[InlineData("1", "1", 0, "2")] // not a listed level
	public void ClearingALevelSchedulesRateUsOnlyOnListedNewestLevels(string id, string lastOpened, int rateUs, string opened) {
		StartLevel(id, ExitSheet, lastOpened);
		Assert.True(WaitShown("Dialog_LevelCleared"));
		Assert.Equal(rateUs, PlayerPrefs.GetInt("rate_us"));
		Assert.Equal(opened, GameSettings.settings.LoadGameProgress().lastOpenedLevel);
		Assert.Equal(2, Balance("currency_coins"));
		Assert.Null(Prefs(id).spawnSavepoint);
	}

	[Fact]
	public void ReplayStartsTheClearedLevelAgain() {
		StartLevel("1", ExitSheet);
		Assert.True(WaitShown("Dialog_LevelCleared"));
		Assert.Equal("2", GameSettings.settings.LoadGameProgress().currentLevel);
		LevelScript old = Level;
		Do("click UI/Dialogs/Dialog_LevelCleared(Clone)/Window/Buttons/Restart");
		Assert.True(WaitRestart(old));
		Assert.Equal("1", LevelScript.levelMap.levelID);
		Assert.Equal("1", GameSettings.settings.LoadGameProgress().currentLevel);
	}

	[Fact]
	public void FallingShowsTheTotemsAndACrystalBuysARestartFromTheLastOne() {
		StartLevel("1", FallSheet);
		Assert.True(WaitShown("Dialog_LevelFailed"));
		GameObject bar = GameObject.Find(FailedBar.TrimEnd('/'));
		Assert.True(bar.transform.Find("Filler").GetComponent<Image>().fillAmount > 0f);
		Assert.NotNull(bar.transform.Find("Purchased Totem Large(Clone)")); // the spawn totem
		Assert.NotNull(bar.transform.Find("Active Totem Large(Clone)")); // totem 2, passed
		Assert.Equal(5, Balance("crystals"));
		LevelScript old = Level;
		Do("click " + FailedBar + "Active Totem Large(Clone)");
		Assert.True(WaitRestart(old));
		Assert.Equal(4, Balance("crystals"));
		Assert.Equal(TotemPoint(2), Hero.mapPoint);
		LevelPrefs prefs = Prefs("1");
		Assert.Equal(2, prefs.spawnSavepoint.totemId);
		Assert.Contains(new Savepoint(2, MovementDirection.Right), prefs.activeSavepoints);
	}

	[Theory]
	[InlineData(true, 5, 0, 5, 0)]     // totem 2 bought before: restarts there for nothing
	[InlineData(false, 0, 150, 0, 50)] // no crystal: one bought with 100 coins, then spent on the totem
	[InlineData(false, 0, 40, 0, 40)]  // neither: the shop opens, no restart
	public void ARestartFromATotemIsPaidForOrLeadsToTheShop(bool bought, int crystals, int coins, int crystalsAfter, int coinsAfter) {
		StartLevel("1", FallSheet, null, () => {
			Soomla.Store.StoreInventory.TakeItem("crystals", 5 - crystals);
			Soomla.Store.StoreInventory.GiveItem("currency_coins", coins);
			if (bought) {
				LevelPrefs prefs = Prefs("1");
				prefs.activeSavepoints = new List<Savepoint> { new Savepoint(2, MovementDirection.Right) };
				GameSettings.settings.SaveLevelPreferences(prefs, "1");
			}
		});
		Assert.True(WaitShown("Dialog_LevelFailed"));
		LevelScript old = Level;
		Do("click " + FailedBar + (bought ? "Purchased" : "Active") + " Totem Large(Clone)");
		if (!bought) {
			Assert.True(WaitShown("Dialog_Alert", 2));
			string action = coins >= 100 ? "Action Button Coins" : "Action Button Simple";
			if (coins >= 100) {
				Assert.Equal("100", GameObject.Find("UI/Dialogs/Dialog_Alert(Clone)/Window/" + action + "/Text").GetComponent<Text>().text);
			}
			Do("click UI/Dialogs/Dialog_Alert(Clone)/Window/" + action);
		}
		if (coins == 40) {
			Assert.True(WaitShown("Dialog_Shop", 3));
			Assert.Null(Prefs("1").spawnSavepoint);
		} else {
			Assert.True(WaitRestart(old));
			Assert.Equal(TotemPoint(2), Hero.mapPoint);
		}
		Assert.Equal(crystalsAfter, Balance("crystals"));
		Assert.Equal(coinsAfter, Balance("currency_coins"));
	}

	/// <summary>With no path from start to exit the bar has no totems, so the second hint, which
	/// points at a bought totem, is not shown.</summary>
	[Fact]
	public void WithoutTotemsTheFailureDialogShowsNoHint() {
		StartLevel("1", "settings(levelID={0})\nstart(direction=right); tile_wood_1; totem_1(id=1),tile_wood_1,,exit; tile_wood_1,\n", null,
			() => PlayerPrefs.SetInt("help_phase_one_passed", 1));
		Assert.True(WaitShown("Dialog_LevelFailed"));
		Assert.Empty(GameObject.Find(FailedBar.TrimEnd('/')).GetComponentsInChildren<Button>());
		Assert.False(Shown("Dialog_LevelFailed").transform.Find("Window/Helping Text").gameObject.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("help_phase_two_count"));
	}

	[Theory]
	[InlineData(FallSheet, TutorialEventType.Turn)]
	[InlineData(SpikesSheet, TutorialEventType.Spikes)]
	public void TheFirstLevelRestartsFromItsLastTotemAndAFailureUnblocksItsTutorial(string sheet, TutorialEventType unblocked) {
		StartLevel("0", sheet, null, () => {
			LevelPrefs prefs = Prefs("0");
			prefs.BlockTutorialEvent(TutorialEventType.Turn);
			prefs.BlockTutorialEvent(TutorialEventType.Spikes);
			GameSettings.settings.SaveLevelPreferences(prefs, "0");
		});
		LevelScript old = Level;
		Assert.True(WaitRestart(old, 15));
		Assert.Null(GameObject.Find("UI/Dialogs/Dialog_LevelFailed(Clone)"));
		Assert.Equal(TotemPoint(2), Hero.mapPoint);
		LevelPrefs after = Prefs("0");
		Assert.Equal(2, after.spawnSavepoint.totemId);
		foreach (TutorialEventType t in new[] { TutorialEventType.Turn, TutorialEventType.Spikes }) {
			Assert.Equal(t != unblocked, after.TutorialEventBlocked(t));
		}
	}
}
