// Pause: the pause dialog, resuming after a 3 s count-down, home; the app going to the background.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PauseTests : LevelTest {
	/// <summary>
	/// These paths have no Root prefix, unlike the ones MapTests uses.
	/// </summary>
	const string Paused = "UI/Dialogs/Dialog_PausedGame(Clone)/Window/";

	[Fact]
	public void PauseStopsTimeAndPlayResumesAfterACountDown() {
		StartLevel("1", FallSheet);
		Assert.True(RunUntil(() => Hero.IsWalking(), 3));
		Do("click UI/Game/Top Panel/Pause Button");
		Assert.True(WaitShown("Dialog_PausedGame", 1));
		// A paused game sets timeScale to 0, and the hero stays at the same position through a 1 s
		// wait.
		Assert.Equal(0f, Time.timeScale);
		Vector3 at = Hero.transform.position;
		Do("wait 1");
		Assert.Equal(at, Hero.transform.position);
		Do("click " + Paused + "Play Button");
		Assert.True(WaitShown("Dialog_CountDown", 1));
		Assert.Null(Shown("Dialog_PausedGame"));
		// Play swaps the pause dialog for a count-down that starts at "3". At 2.5 s time is still
		// frozen, and within the next second the dialog closes and timeScale returns to 1.
		Assert.Equal("3", GameObject.Find("UI/Dialogs/Dialog_CountDown(Clone)/Window/Counter").GetComponent<Text>().text);
		Do("wait 2.5");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(RunUntil(() => Shown("Dialog_CountDown") == null, 1));
		Assert.Equal(1f, Time.timeScale);
		Do("wait 0.5");
		Assert.NotEqual(at, Hero.transform.position);
	}

	[Fact]
	public void GoingToTheBackgroundPausesOnceAndHomeOpensTheMap() {
		StartLevel("1", FallSheet);
		Do("pause");
		// Pausing before the hero starts running opens no dialog.
		Assert.Null(Shown("Dialog_PausedGame")); // not before the hero runs
		Assert.True(RunUntil(() => Hero.IsWalking(), 3));
		// Pausing, resuming and pausing again opens a single window.
		Do("pause", "resume", "pause");
		Assert.True(WaitShown("Dialog_PausedGame", 1));
		Assert.Equal(1, DialogManager.numberOfOpenedWindows);
		Assert.Equal(0f, Time.timeScale);
		Do("click " + Paused + "Home Button");
		Assert.True(RunUntil(() => Object.FindObjectOfType<map.MapSceneScript>() != null, 10));
		// Going home from the pause dialog loads the map with timeScale back at 1.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheFirstLevelsPauseDialogHasNoHomeButton() {
		StartLevel("0");
		Assert.True(RunUntil(() => Hero.IsWalking(), 3));
		Do("click UI/Game/Top Panel/Pause Button");
		Assert.True(WaitShown("Dialog_PausedGame", 1));
		// On level 0 the pause dialog has no Home Button.
		Assert.False(GameObject.Find(Paused + "Home Button") != null);
	}
}
