using System.IO;
using UnityEngine;
using Xunit;

public class MonsterTests : GameTest {
	const string BossesPanel = "Root/UI/Game/Killed Bosses Panel/Counter";

	void Boot() {
		Open("Bootstrap");
		Assert.True(RunUntil(() => Object.FindObjectOfType<GameModeSelectionSceneScript>() != null, 10));
	}

	/// <summary>Boots, then plays a level sheet of the test's own in the Level scene's editor mode.</summary>
	Player PlayOwnLevel(string csv) {
		Boot();
		string file = Path.Combine(data, "level.csv");
		File.WriteAllText(file, csv);
		PlayerPrefs.SetString("levelUrl", "file://" + file);
		Open("LevelEditorMode");
		Player player = null;
		Assert.True(RunUntil(() => (player = Object.FindObjectOfType<Player>()) != null && player.IsWalking(), 15));
		return player;
	}

	static bool Shown(string path) {
		GameObject go = GameObject.Find(path);
		return go != null && go.activeInHierarchy;
	}

	[Fact]
	public void LevelZeroMonsterTurnsOnTheTileWhereTheHeroTurned() {
		Boot();
		Do("click Root/Canvas/Game Button");
		Player player = null;
		Assert.True(RunUntil(() => (player = Object.FindObjectOfType<Player>()) != null && player.IsWalking(), 10));
		Monster monster = Object.FindObjectOfType<Monster>();
		MapPoint? heroTurn = null, monsterTurn = null;
		player.evChangeDirection += (w, o, n) => heroTurn = w.mapPoint;
		monster.evChangeDirection += (w, o, n) => { if (o != null && o != MovementDirection.None) monsterTurn = w.mapPoint; };
		// Whatever its changing speed, the monster leaves a tile's centre only once past it.
		float earliestLeave = 0f;
		monster.evLeftTileCenter += w => earliestLeave = Mathf.Min(earliestLeave,
			w.direction.x * (w.transform.position.x - w.mapPoint.x) + w.direction.y * (w.transform.position.z - w.mapPoint.y));

		// The turn tutorial stops the run before the corner until the hero is swiped up.
		Assert.True(RunUntil(() => Shown("Root/UI/Game/Tutorial/Text"), 10));
		Do("swipe up-left");
		Assert.True(RunUntil(() => monsterTurn != null, 15));
		Assert.Equal(heroTurn, monsterTurn);
		Assert.Equal(MovementDirection.Up, monster.direction);
		Assert.False(player.dead);
		Assert.Equal(0f, earliestLeave);
	}

	[Fact]
	public void ShotBossDiesDropsCoinsAndTheFailureDialogRestartsTheBossLevel() {
		Boot();
		LevelScript.StartLevel("3");
		Player player = null;
		Assert.True(RunUntil(() => (player = Object.FindObjectOfType<Player>()) != null && player.IsWalking(), 20));
		Assert.Equal("0/3", Find(BossesPanel).GetComponent<UnityEngine.UI.Text>().text);
		Assert.NotNull(Object.FindObjectOfType<MonsterBoss>());

		// The hero runs left, away from the first boss: a swipe to the right shoots back at it.
		Do("swipe up-right");
		Assert.True(RunUntil(() => Find(BossesPanel).GetComponent<UnityEngine.UI.Text>().text == "1/3", 2));
		Assert.NotEmpty(Find("Root/Constructions").GetComponentsInChildren<Mover>());

		// Not turned at the corner, the hero falls; the dialog counts the killed boss and restarts.
		const string dialog = "Root/UI/Dialogs/Dialog_LevelWithBossesFailed(Clone)";
		Assert.True(RunUntil(() => Shown(dialog), 10));
		Assert.True(player.dead);
		Assert.Equal("1/3", Find(dialog + "/Window/Counter").GetComponent<UnityEngine.UI.Text>().text);
		Do("click " + dialog + "/Window/Restart");
		Assert.True(RunUntil(() => player == null && Object.FindObjectOfType<Player>() != null, 10));
		Assert.Equal("3", LevelScript.levelMap.levelID);
		Assert.Equal("0/3", Find(BossesPanel).GetComponent<UnityEngine.UI.Text>().text);
	}

	const string PuddleLevel = "settings(levelID=1)\n"
		+ "start(direction=right); tile_wood_1; totem_1(id=1),tile_wood_1,tile_wood_1; puddle" + Tiles + ",exit; tile_wood_1\n";
	const string Tiles = ",tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1"
		+ ",tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1"
		+ ",tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1";

	/// <summary>
	/// The monster grows in the puddle; grown, it catches the hero (failure dialog), unless a
	/// backward shot shrinks it (it drops back to keep its distance) or the Ice boost freezes it.
	/// </summary>
	[Theory]
	[InlineData("none")]
	[InlineData("shot")]
	[InlineData("ice")]
	public void PuddleGrowsTheMonsterThatThenCatchesUnlessShotOrFrozen(string defence) {
		Player player = PlayOwnLevel(PuddleLevel);
		Monster monster = Object.FindObjectOfType<Monster>();
		Assert.True(RunUntil(() => monster.size == MonsterSize.Large, 10));
		Assert.True(Shown("Root/UI/Waves/Monster Appearance Waves/Waves"));

		if (defence == "none") {
			Assert.True(RunUntil(() => player.dead, 15));
			Assert.True(RunUntil(() => Shown("Root/UI/Dialogs/Dialog_LevelFailed(Clone)"), 5));
			return;
		}
		if (defence == "shot") {
			Do("swipe down-left");
			Assert.True(RunUntil(() => monster.size == MonsterSize.Normal, 2));
			Engine.RunSeconds(4);
			Assert.False(player.dead);
			Assert.True(player.mapPoint.x - monster.mapPoint.x >= 2);
			return;
		}
		// While the elixir is active every boost acts: Ice freezes the catching monster.
		GameSettings.settings.elixirLevel = 1;
		Assert.True(RunUntil(() => !monster.GetComponent<Collider>().enabled, 15));
		Assert.False(player.dead);
		Assert.True(RunUntil(() => monster.GetComponent<Collider>().enabled, 2));
		Assert.Equal(MonsterSize.Normal, monster.size);
		Assert.False(player.dead);
	}

	/// <summary>The boss drops its coins on the free cells nearest to it, as many as there are.</summary>
	[Theory]
	[InlineData(2, 2)]
	[InlineData(40, 11)]
	public void KillingTheLastBossClearsTheLevel(int coins, int dropped) {
		Player player = PlayOwnLevel("settings(levelID=1; bosses_total=1; bosses_max=1; bosses_spawn_interval=1; bosses_speedup_delay=30; bosses_coins_min=" + coins + "; bosses_coins_max=" + (coins + 1) + ")\n"
			+ ",,,,,,boss,,,,,\n"
			+ "tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,start(direction=right); tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,tile_wood_1,exit; tile_wood_1\n");
		Assert.Equal(MovementDirection.Left, player.direction);
		Do("swipe up-right");
		Assert.True(RunUntil(() => Shown("Root/UI/Dialogs/Dialog_LevelCleared(Clone)"), 5));
		Assert.Equal("1/1", Find(BossesPanel).GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal(dropped, Find("Root/Constructions").GetComponentsInChildren<Mover>().Length);
		Assert.False(player.dead);
		Assert.False(player.IsWalking());
	}
}
