// The model's rules: level order and opening (Progress), the saved state (GameSettings, LevelPrefs),
// the elixir schedule, boost chances, coin placeholders and the CSV splitter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ru.cyrifen.unity.notifications;
using UnityEngine;
using Xunit;

public class ModelTests : GameTest {
	[Fact]
	public void NextLevelIsTheFollowingIdWhenItsFileExists() {
		Open("Preloader");
		Progress p = new Progress();
		// With no argument the first level is "0". After "4", with no level_5 file, a
		// NoMoreLevelsException is thrown.
		Assert.Equal("0", p.NextLevelID());
		Assert.Equal("1", p.NextLevelID("0"));
		Assert.Throws<Progress.NoMoreLevelsException>(() => p.NextLevelID("4"));
		// A level_5.csv under persistentDataPath/data/levels is enough for "5" to count as the
		// next level, so files there add to the built-in levels.
		string levels = Path.Combine(Application.persistentDataPath, "data", "levels");
		Directory.CreateDirectory(levels);
		File.WriteAllText(Path.Combine(levels, "level_5.csv"), "settings(levelID=5)");
		Assert.Equal("5", p.NextLevelID("4"));
	}

	[Theory]
	[InlineData("0", "0", "1", "1", true)]
	[InlineData("0", "3", "1", "3", false)]
	[InlineData("4", "4", null, "4", false)]
	public void MoveToNextLevelOpensOnlyALevelPastTheLastOpened(string current, string opened, string next, string nowOpened, bool flag) {
		// Preloader is opened first because MoveToNextLevel looks up the next level through
		// NextLevelID.
		Open("Preloader");
		Progress p = new Progress { currentLevel = current, lastOpenedLevel = opened };
		if (next == null) {
			Assert.Throws<Progress.NoMoreLevelsException>(() => p.MoveToNextLevel());
		} else {
			p.MoveToNextLevel();
		}
		// Row one: current 0, opened 0 moves to 1, opens it and sets the flag. Row two: current 0,
		// opened 3 moves to 1 but keeps 3 and sets no flag. Row three: the last level throws and
		// keeps "4".
		Assert.Equal(new object[] { next ?? current, nowOpened, flag }, new object[] { p.currentLevel, p.lastOpenedLevel, p.newLevelOpenedFlag });
	}

	[Theory]
	[InlineData("2", "1", true, false)]
	[InlineData("2", "2", true, true)]
	[InlineData("2", "3", false, false)]
	[InlineData("2", "10", false, false)]
	[InlineData("10", "9", true, false)]
	public void LevelsUpToTheLastOpenedAreOpenedAndItIsNew(string lastOpened, string id, bool opened, bool isNew) {
		bool newOne;
		// IDs are compared as numbers. Last opened "10" opens "9", and last opened "2" does not
		// open "10", though "9" sorts after "10" as text. A level is new only when it equals the
		// last opened one.
		Assert.Equal(opened, new Progress { lastOpenedLevel = lastOpened }.IsLevelOpened(id, out newOne));
		Assert.Equal(isNew, newOne);
	}

	[Fact]
	public void ProgressIsOneCachedObjectAndLevelPrefsAreSavedPerLevel() {
		GameSettings s = GameSettings.settings;
		Progress p = s.LoadGameProgress();
		Assert.Equal("0", p.currentLevel);
		p.newLevelOpenedFlag = true;
		// LoadGameProgress hands back the same cached object, so the unsaved newLevelOpenedFlag
		// change is already visible on the next load.
		Assert.Same(p, s.LoadGameProgress());
		p.lastOpenedLevel = "12";
		s.SaveGameProgress(p);
		// Saving also updates the integer lastOpenedLevel, so "12" reads back as 12.
		Assert.Equal(12, s.lastOpenedLevel);

		LevelPrefs fresh = s.LoadLevelPreferences("9");
		Assert.False(fresh.TutorialEventBlocked(TutorialEventType.Shoot));
		fresh.BlockTutorialEvent(TutorialEventType.Shoot);
		fresh.activeSavepoints = new List<Savepoint> { new Savepoint(2, MovementDirection.Left) };
		fresh.savedAvailableCoinPlaceholders = new List<MapPoint> { new MapPoint(1, 2, 1) };
		s.SaveLevelPreferences(fresh, "9");
		// PlayerPrefs are flushed before the engine is reset, so the reloads below come from
		// storage and not from memory.
		PlayerPrefs.Save();

		// Another data folder gives default progress. Back on the original folder, a new Progress
		// object is read with both the saved level and the flag.
		Engine.Reset(Root, data + "-other");
		Assert.Equal("0", s.LoadGameProgress().lastOpenedLevel);
		Engine.Reset(Root, data);
		Progress read = s.LoadGameProgress();
		Assert.NotSame(p, read);
		Assert.Equal(new object[] { "12", true }, new object[] { read.lastOpenedLevel, read.newLevelOpenedFlag });
		LevelPrefs prefs = s.LoadLevelPreferences("9");
		Assert.True(prefs.TutorialEventBlocked(TutorialEventType.Shoot));
		Assert.False(prefs.TutorialEventBlocked(TutorialEventType.Turn));
		Assert.Equal(MovementDirection.Left, prefs.activeSavepoints[0].direction);
		Assert.Equal(new MapPoint(1, 2, 1), prefs.savedAvailableCoinPlaceholders[0]);
		// Level 8 shows none of level 9's blocks, so preferences are kept per level ID.
		Assert.Empty(s.LoadLevelPreferences("8").blockedTutorialEvents);
		Directory.Delete(data + "-other", true);
	}

	[Fact]
	public void BlockedTutorialEventsGrowOnDemandAndUnblock() {
		// The array starts with one entry, index 0 true. Reading Arch past its end gives false,
		// not an exception. Blocking Spikes grows the array to eight entries with index 6 true,
		// and index 0 ends false after UnblockTutorialEvent(Turn).
		LevelPrefs prefs = new LevelPrefs { blockedTutorialEvents = new bool[] { true } };
		Assert.False(prefs.TutorialEventBlocked(TutorialEventType.Arch));
		prefs.BlockTutorialEvent(TutorialEventType.Spikes);
		prefs.UnblockTutorialEvent(TutorialEventType.Turn);
		Assert.Equal(new[] { false, false, false, false, false, false, true, false }, prefs.blockedTutorialEvents);
	}

	// The map's gift when due or not is in MapTests.
	[Fact]
	public void ElixirScheduleClearsAndUnusedElixirIsRecalledAfterOneThreeAndSevenDays() {
		Open("Preloader");
		GameSettings s = GameSettings.settings;
		s.ScheduleTimeToGiveElixir(DateTime.Now.AddSeconds(30));
		Assert.False(s.IsItTimeToGiveElixir());
		// A null time clears the schedule, and with nothing scheduled
		// ScheduleFoundElixirNotifications adds no notification.
		s.ScheduleTimeToGiveElixir(null);
		Assert.False(s.ElixirScheduled());
		s.ScheduleFoundElixirNotifications();
		Assert.Empty(CyrifenLocalNotifications.Scheduled);
		s.ScheduleUnusedElixirNotifications();
		// Fire dates, rounded to whole days from now, come out at 1, 3 and 7.
		Assert.Equal(new[] { 1, 3, 7 }, CyrifenLocalNotifications.Scheduled.Select(n => (int)Math.Round((n.fireDate - DateTime.Now).TotalDays)));
		Assert.Equal(Localizer.LocalizedText("notification_unused_elixir_title"), CyrifenLocalNotifications.Scheduled[0].title);
	}

	[Fact]
	public void BoostTriggersTheFirstTimeThenWithLevelTimesTenPercent() {
		// A boost that has not triggered yet triggers even at level 0.
		Assert.True(new Boost(Boost.Type.Ice, 0).WillTrigger());
		// Once triggered, 1000 draws at level 0, 3 and 9 give 0, about 300 and about 900 hits,
		// which fits a chance of level times ten percent. The ranges leave room for random spread.
		Func<int, int> hits = level => {
			Boost b = new Boost(Boost.Type.Fire, level) { triggered = true };
			return Enumerable.Range(0, 1000).Count(i => b.WillTrigger());
		};
		Assert.Equal(0, hits(0));
		Assert.InRange(hits(3), 240, 360);
		Assert.InRange(hits(9), 860, 940);
		Assert.False(new Boost(Boost.Type.Coal, 8).MaxLevelReached());
		// Level 9 is the first level that counts as the maximum.
		Assert.True(new Boost(Boost.Type.Coal, 9).MaxLevelReached());
	}

	[Fact]
	public void CoinPlaceholdersAreAllCoinsOrARandomPickOfThem() {
		LevelMap map = new LevelMap("settings(levelID=c)\n" +
			"tile_wood_1; coin,tile_wood_1; coin(floor=1),tile_wood_1\n" +
			"tile_wood_1; totem_1(id=1),tile_wood_1; coin,tile_wood_1; coin(direction=down)");
		LevelPrefs prefs = new LevelPrefs();
		// Asking for four of the sheet's four coin placeholders keeps all of them, in the order
		// listed in all. Asking for two gives two distinct ones from that set.
		prefs.GenerateAvailableCoinPlaceholders(map, 4);
		MapPoint[] all = { new MapPoint(1, 0, 0), new MapPoint(2, 0, 0), new MapPoint(0, 1, 0), new MapPoint(1, 1, 1) };
		Assert.Equal(all, prefs.savedAvailableCoinPlaceholders);
		prefs.GenerateAvailableCoinPlaceholders(map, 2);
		Assert.Equal(2, prefs.savedAvailableCoinPlaceholders.Distinct().Count());
		Assert.Subset(new HashSet<MapPoint>(all), new HashSet<MapPoint>(prefs.savedAvailableCoinPlaceholders));
	}

	[Fact]
	public void CsvSplitterHandlesQuotesEmptyFieldsCarriageReturnsAndRaggedRows() {
		string[,] grid = CSVReader.SplitCsvGrid("a,\"b,c\",\"say \"\"hi\"\"\"\r\n,x\nlong,row,with,four");
		// The grid is indexed [column, row]. Its bounds, 4 and 3, are one more than the widest
		// row's last index (four fields) and the number of lines (three).
		Assert.Equal(new[] { 4, 3 }, new[] { grid.GetUpperBound(0), grid.GetUpperBound(1) });
		// The carriage return stays out of the last value (it ends the line with one more empty field).
		Assert.Equal(new[] { "a", "b,c", "say \"hi\"", "" }, new[] { grid[0, 0], grid[1, 0], grid[2, 0], grid[3, 0] });
		// Cells past the end of a shorter row stay null rather than empty. Row 1 has two fields,
		// so [2,1] is null.
		Assert.Equal(new[] { "", "x", null }, new[] { grid[0, 1], grid[1, 1], grid[2, 1] });
		Assert.Equal("four", grid[3, 2]);
	}
}
