// The map (opened levels, beams, scroll, rate-us, elixir gift, feedback, quit), through Bootstrap and the Map scene.
using System;
using ru.cyrifen.unity.notifications;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest {
	const string Contents = "Root/Map/Scroll/Contents/";

	/// <summary>Boots to the Preloader, then opens the map with levels up to lastOpened opened.</summary>
	void OpenMap(string lastOpened = "0", string lastPlayed = null) {
		Open("Bootstrap");
		Assert.True(RunUntil(() => GameObject.Find("Root/Canvas/Game Button") != null, 3));
		GameSettings.settings.SaveGameProgress(new Progress { currentLevel = lastOpened, lastOpenedLevel = lastOpened, lastPlayedLevel = lastPlayed });
		Do("scene Map", "wait 0.5");
	}

	static string Text(string path) {
		return Find(path).GetComponent<Text>().text;
	}

	static bool Opened(string level) {
		return Find(Contents + "Level " + level + "/Level Button").GetComponent<Button>().interactable;
	}

	[Fact]
	public void MapOpensLevelsScrollsToLastPlayedAndStartsOne() {
		OpenMap("2", "2");
		Assert.True(Opened("0") && Opened("1") && Opened("2"));
		Assert.False(Opened("3") || Opened("4"));
		Assert.Equal(2, Find(Contents + "Laser Beams").transform.childCount);
		// The scroll has moved so that the last played level, "2" here, is in view; the expected x
		// is spelt as the difference of the two constants.
		Assert.Equal(960f - 2000f, Find("Root/Map/Scroll/Contents").transform.localPosition.x);
		// With rate_us unset and the elixir not yet due, a plain visit opens no alert.
		Assert.Null(GameObject.Find("Root/Dialogs/Dialog_Alert(Clone)"));

		Do("click Root/Map/Feedback Button");
		// The feedback button is checked through the first URL the engine recorded as opened,
		// which must be a mailto link.
		Assert.StartsWith("mailto:", Engine.OpenedURLs[0]);

		// Starting a level loads the Level scene over several frames, so the test polls for up to
		// 3 s until the top panel exists and reads "Level 2".
		Do("click " + Contents + "Level 2/Level Button");
		Assert.True(RunUntil(() => GameObject.Find("Root/UI/Game/Top Panel/Level Number") != null
			&& Text("Root/UI/Game/Top Panel/Level Number") == "Level 2", 3));
	}

	[Theory]
	[InlineData("Action Button Simple", 2)]
	[InlineData("Close Button", 0)]
	public void Map_ScheduledRateUsAlertAnswered(string button, int status) {
		Open("Bootstrap");
		RunUntil(() => GameObject.Find("Root/Canvas/Game Button") != null, 3);
		// Setting rate_us to 1 before the Map scene loads makes the rate-us alert show on this
		// visit.
		PlayerPrefs.SetInt("rate_us", 1);
		Do("scene Map", "wait 0.5");
		Assert.Equal("Вам нравится игра?", Text("Root/Dialogs/Dialog_Alert(Clone)/Window/Title"));
		// The alert stands in for this visit's elixir schedule.
		Assert.False(PlayerPrefs.HasKey("elixir_time"));
		Do("click Root/Dialogs/Dialog_Alert(Clone)/Window/" + button);
		Assert.Equal(status, PlayerPrefs.GetInt("rate_us"));
		Assert.Equal(status == 2, Engine.OpenedURLs.Exists(u => u.StartsWith("market://")));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void Map_ElixirGiftWhenDueElseScheduledADayAhead(bool due) {
		// A due time one hour in the past makes this visit the one that gives the elixir.
		if (due) GameSettings.settings.ScheduleTimeToGiveElixir(DateTime.Now.AddHours(-1));
		OpenMap();
		if (due) {
			Assert.Equal(1, GameSettings.settings.elixirs);
			Assert.Equal("Вы нашли эликсир!", Text("Root/Dialogs/Dialog_Alert(Clone)/Window/Title"));
			Assert.False(GameSettings.settings.ElixirScheduled());
			// Giving the elixir leaves three notifications scheduled and no next gift; when not
			// due, a single notification is scheduled about a day ahead.
			Assert.Equal(3, CyrifenLocalNotifications.Scheduled.Count);
		} else {
			Assert.Equal(0, GameSettings.settings.elixirs);
			Assert.Null(GameObject.Find("Root/Dialogs/Dialog_Alert(Clone)"));
			LocalNotification n = Assert.Single(CyrifenLocalNotifications.Scheduled);
			Assert.InRange(n.fireDate, DateTime.Now.AddHours(23), DateTime.Now.AddHours(25));
		}
	}

	[Fact]
	public void Map_BackKeyAsksToQuit() {
		OpenMap();
		Do("back", "wait 0.2");
		Assert.Equal("Выйти из игры?", Text("Root/Dialogs/Dialog_Quit(Clone)/Window/Title"));
		Do("click Root/Dialogs/Dialog_Quit(Clone)/Window/Quit Button");
		Assert.True(Engine.QuitRequested);
	}
}
