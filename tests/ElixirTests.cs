// The elixir: the found dialog at a level's start (drink / cancel) and the failure dialog's toggle.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ElixirTests : LevelTest {
	const string Found = "UI/Dialogs/Dialog_ElixirFound(Clone)/Window/";

	/// <summary>helpShown: the failure dialog's first hint (which hides the elixir panel) was seen before.</summary>
	void StartWithElixir(bool helpShown = false) {
		StartLevel("1", FallSheet, null, () => {
			GameSettings.settings.elixirs = 1;
			if (helpShown) {
				PlayerPrefs.SetInt("help_phase_one_passed", 1);
			}
		});
		Assert.True(WaitShown("Dialog_ElixirFound", 3));
	}

	[Fact]
	public void DrinkingTheFoundElixirUsesItThenTheHeroRuns() {
		StartWithElixir();
		Do("wait 1");
		Assert.False(Hero.IsWalking());
		Do("click " + Found + "Drink Button");
		Assert.True(GameObject.Find(Found + "Drink Animation").activeInHierarchy);
		Assert.True(RunUntil(() => Shown("Dialog_ElixirFound") == null, 3));
		Assert.Equal(0, GameSettings.settings.elixirs);
		Assert.Equal(1, GameSettings.settings.elixirLevel);
		Assert.True(RunUntil(() => Hero.IsWalking(), 3));
	}

	[Theory]
	[InlineData(false, 0, 1)] // the toggle left on (its first showing): the restart drinks it without asking
	[InlineData(true, 1, 0)]  // switched off: kept
	public void TheFailureDialogsToggleDecidesTheElixirOfTheRestart(bool switchOff, int elixirsAfter, int elixirLevelAfter) {
		StartWithElixir(true);
		Do("click " + Found + "Cancel Button");
		Assert.Equal(1, GameSettings.settings.elixirs);
		Assert.True(RunUntil(() => Hero.IsWalking(), 3));
		Assert.True(WaitShown("Dialog_LevelFailed"));
		Toggle toggle = GameObject.Find("UI/Dialogs/Dialog_LevelFailed(Clone)/Window/Elixir Panel/Elixir Toggle").GetComponent<Toggle>();
		Assert.True(toggle.isOn);
		if (switchOff) {
			Do("click UI/Dialogs/Dialog_LevelFailed(Clone)/Window/Elixir Panel/Elixir Toggle");
		}
		LevelScript old = Level;
		Do("click UI/Dialogs/Dialog_LevelFailed(Clone)/Window/Progress Bar/Purchased Totem Large(Clone)");
		Assert.True(WaitRestart(old));
		Do("wait 1");
		Assert.Null(Shown("Dialog_ElixirFound"));
		Assert.True(Hero.IsWalking());
		Assert.Equal(elixirsAfter, GameSettings.settings.elixirs);
		Assert.Equal(elixirLevelAfter, GameSettings.settings.elixirLevel);
	}
}
