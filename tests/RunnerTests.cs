using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunnerTests : GameTest {
	Player player;
	readonly List<string> events = new List<string>();

	/// <summary>Level 0 from the start: born, turned by the tutorial's swipe, coins and totem (lit when passed), exit.</summary>
	[Fact]
	public void Level0PlayedFromTheStartToTheExit() {
		Open("Bootstrap");
		Assert.True(RunUntil(() => GameObject.Find("Game Button") != null, 10));
		Do("click Root/Canvas/Game Button");
		Assert.True(RunUntil(() => (player = Object.FindObjectOfType<Player>()) != null, 5));
		Watch();
		Tutorial tutorial = Object.FindObjectOfType<Tutorial>();
		Assert.True(RunUntil(() => tutorial.swipeHand.activeSelf && Time.timeScale == 0f, 10));
		Assert.Equal(new MapPoint(5, 1, 0), player.mapPoint);
		TotemScript totem2 = System.Array.Find(Object.FindObjectsOfType<TotemScript>(), t => t.mapPoint == new MapPoint(6, 3, 0));
		Assert.False(totem2.fire.activeSelf);
		Do("swipe up-left");
		Assert.True(RunUntil(() => Find("UI/Dialogs/Dialog_LevelCleared(Clone)") != null, 10));
		Assert.True(totem2.fire.activeSelf);

		Assert.Equal("born", events[0]);
		Assert.Equal(MovementDirection.Up, player.direction);
		Assert.Equal(LevelScript.levelMap.playerExitPoint, player.mapPoint);
		Assert.Contains("totem 6,3", events);
		int coins = events.FindAll(e => e == "coin").Count;
		Assert.True(coins > 0);
		Assert.Equal(coins, Soomla.Store.StoreInventory.GetItemBalance("currency_coins"));
		Assert.Equal(1f, Find("UI/Game/Progress Panel").GetComponent<GameUI.ProgressPanelScript>().progress);
		Assert.Equal("1", GameSettings.settings.LoadGameProgress().currentLevel);
	}

	const string Row = "start(direction=right); tile_wood_1; totem_1(id=1),tile_wood_1,tile_wood_1,tile_wood_1,";

	/// <summary>Without a swipe he runs off the corner and falls, once; a swipe made early is
	/// kept (the arrow shows the corner) and done at the corner's centre.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TurnsAtTheCornerOnlyWhenSwiped(bool swipe) {
		// The cell past the corner lies inside the sheet.
		Play(",,,,,exit; tile_wood_1\n,,,,,tile_wood_1\n" + Row + "tile_wood_1; coin,tile_wood_1,,");
		RunUntil(() => player.mapPoint.x == 2);
		if (swipe) {
			Do("swipe up-left");
			Assert.Equal(new Vector3(5f, 0.22f, 1f), GameObject.Find("Pending Direction Arrow").transform.position);
			Assert.Equal(MovementDirection.Right, player.direction);
		}
		RunUntil(() => player.dead || player.mapPoint.y == 3, 10);
		if (swipe) {
			Assert.False(player.dead);
			Assert.Equal(new MapPoint(5, 3, 0), player.mapPoint);
		} else {
			RunUntil(() => false, 1);
			Assert.True(player.dead);
			Assert.Equal(new List<string> { "fell 6,1" }, events.FindAll(e => e.StartsWith("fell") || e.StartsWith("stuck")));
		}
	}

	/// <summary>An obstacle lets him pass only while he does its own action; any other action
	/// or none gets him stuck.</summary>
	[Theory]
	[InlineData("spikes", "tap", true)]
	[InlineData("spikes", "swipe right", false)]
	[InlineData("arch", "swipe right", true)]
	[InlineData("arch", "tap", false)]
	[InlineData("bamboo", "swipe right", true)]
	[InlineData("bamboo", null, false)]
	public void ObstaclePassedOnlyByItsAction(string obstacle, string gesture, bool passes) {
		Play(Row + "tile_wood_1; " + obstacle + ",tile_wood_1,exit; tile_wood_1");
		RunUntil(() => player.transform.position.x >= 3f);
		if (gesture != null) {
			Do(gesture);
		}
		RunUntil(() => player.dead || player.mapPoint.x == 6, 10);
		Assert.Equal(!passes, player.dead);
		Assert.Equal(passes ? 0 : 1, events.FindAll(e => e.StartsWith("stuck " + obstacle)).Count);
	}

	/// <summary>With the elixir drunk every boost acts: Coal breaks through a bamboo without the
	/// swipe, but not an arch, which only sliding passes.</summary>
	[Theory]
	[InlineData("bamboo", true)]
	[InlineData("arch", false)]
	public void CoalBreaksThroughOnlyWhatBreakThroughDestroys(string obstacle, bool passes) {
		Play(Row + "tile_wood_1; " + obstacle + ",tile_wood_1,exit; tile_wood_1");
		GameSettings.settings.elixirLevel = 1;
		RunUntil(() => player.dead || player.mapPoint.x == 6, 10);
		Assert.Equal(!passes, player.dead);
	}

	/// <summary>With the elixir drunk, Shaman puts him back on the corner instead of falling, and he
	/// goes on the way he can walk.</summary>
	[Fact]
	public void ShamanPutsHimBackInsteadOfFalling() {
		// The cell past the corner lies inside the sheet.
		Play(",,,,,exit; tile_wood_1\n,,,,,tile_wood_1\n" + Row + "tile_wood_1; coin,tile_wood_1,,");
		GameSettings.settings.elixirLevel = 1;
		RunUntil(() => player.dead || player.mapPoint.y == 3, 10);
		Assert.False(player.dead);
		Assert.Equal(new MapPoint(5, 3, 0), player.mapPoint);
		Assert.DoesNotContain(events, e => e.StartsWith("fell"));
	}

	/// <summary>While tap and side swipes are blocked they do nothing: no jump over the spikes,
	/// no pending turn.</summary>
	[Fact]
	public void BlockedGesturesAreIgnored() {
		Play(",,,,,,exit; tile_wood_1\n" + Row.Replace("tile_wood_1,tile_wood_1,tile_wood_1,", "tile_wood_1; block(tap; left),tile_wood_1,tile_wood_1,")
			+ "tile_wood_1; spikes,tile_wood_1,tile_wood_1");
		RunUntil(() => player.mapPoint.x == 2);
		Do("swipe up-left");
		RunUntil(() => player.transform.position.x >= 3f);
		Do("tap");
		RunUntil(() => player.dead, 5);
		Assert.DoesNotContain("jump", player.GetComponent<Animator>().triggers);
		Assert.DoesNotContain(events, e => e.StartsWith("pending"));
		Assert.Contains(events, e => e.StartsWith("stuck spikes"));
	}

	/// <summary>Classic mode: swipes change lanes onto neighbour tiles of the same lane (one
	/// connected floor); a tile of another lane is not changed onto, so he runs off the end.</summary>
	[Fact]
	public void LaneChangeOnlyWithinTheSameLane() {
		Play(",,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,,,\n"
			+ "start(direction=right); tile_wood_1; totem_1(id=1),tile_wood_1; mode(classic),tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,,,\n"
			+ ",,,,,,,tile_wood_1,tile_wood_1,exit; tile_wood_1");
		RunUntil(() => player.mapPoint.x == 2);
		Do("swipe left");
		Assert.True(RunUntil(() => player.mapPoint.y == 3, 3));
		Assert.Equal(Lane.Left, player.lane);
		RunUntil(() => player.mapPoint.x == 4);
		Do("swipe right");
		Assert.True(RunUntil(() => player.mapPoint.y == 2, 3));
		Assert.Equal(Lane.Middle, player.lane);
		RunUntil(() => player.mapPoint.x == 6);
		Do("swipe right");
		RunUntil(() => player.dead, 5);
		Assert.Contains("fell 7,2", events);
		Assert.Equal(Lane.Middle, player.lane);
	}

	const string ModeSwitches = "start(direction=right); tile_wood_1; totem_1(id=1),tile_wood_1,tile_wood_1; mode(classic),tile_wood_1,tile_wood_1; mode(iso),tile_wood_1,"
		+ "tile_wood_1; mode(classic),tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1; mode(iso),tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,exit; tile_wood_1,";

	/// <summary>Back in classic mode after a switch to isometric, the camera follows from behind
	/// the hero, not from the isometric corner.</summary>
	[Fact]
	public void ClassicModeCameraFollowsFromBehindAfterAnIsometricSwitch() {
		Play(ModeSwitches);
		RunUntil(() => player.mapPoint.x == 10);
		Transform cam = Camera.main.transform;
		Assert.True(cam.position.x < player.transform.position.x - 3f);
		Assert.True(Mathf.Abs(cam.position.z - player.transform.position.z) < 0.5f);
		RunUntil(() => player.mapPoint.x == 16);
		Assert.True(Mathf.Abs(cam.position.z - player.transform.position.z) > 3f);
	}

	/// <summary>Starts the given sheet as level 1 (a level file in persistent data wins over the
	/// built-in one) from the Preloader, and waits for the hero's birth.</summary>
	void Play(string sheet) {
		string folder = Path.Combine(data, "data", "levels");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "level_1.csv"), "settings(levelID=1)\n" + sheet + "\n");
		Progress progress = new Progress();
		progress.currentLevel = progress.lastOpenedLevel = "1";
		GameSettings.settings.SaveGameProgress(progress);
		Open("Preloader");
		Do("scene Level");
		player = Object.FindObjectOfType<Player>();
		Watch();
		Assert.True(RunUntil(() => events.Contains("born"), 3));
	}

	void Watch() {
		player.evPlayerBorn += p => events.Add("born");
		player.evPlayerGatheredCoin += (p, c) => events.Add("coin");
		player.evPlayerPassingTotem += (p, t) => events.Add("totem " + At(t.GetComponent<TotemScript>()));
		player.evPlayerChangedPendingDirection += (p, d) => events.Add("pending " + d.asString());
		player.evPlayerFellOffTheFloor += (p, m, d) => events.Add("fell " + m.x + "," + m.y);
		player.evPlayerStuckInTrash += (p, m, d, o) => events.Add("stuck " + o.name.Replace("(Clone)", "").ToLower() + " " + At(p));
	}

	static string At(MapObject p) {
		return p.mapPoint.x + "," + p.mapPoint.y;
	}
}
