/*
 * Drives the level editor after a full boot. The Preloader's editor button opens an id window, and
 * a typed id loads that level. A palm's scale changed through the slider survives a run and the
 * way back through the game's debug canvas. Empty or unknown ids raise an alert and leave the
 * level id blank. The editor mode scene instead reads the sheet at the "levelUrl" preference. It
 * lists a broken sheet's errors without placing the hero, and reloads from a typed URL.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorTests : GameTest {
	/// <summary>
	/// Path prefix of the editor canvas; each lookup appends the child path to it.
	/// </summary>
	const string Editor = "Root/LevelEditor/Canvas/";

	void Boot() {
		Open("Bootstrap");
		// Waits up to 10 simulated seconds (600 frames) for the mode selection screen.
		Assert.True(RunUntil(() => Object.FindObjectOfType<GameModeSelectionSceneScript>() != null, 10));
	}

	static string Text(string path) {
		return Find(path).GetComponent<Text>().text;
	}

	void OpenEditorAndLoad(string levelID) {
		Do("click Root/Canvas/Editor Button");
		Assert.True(RunUntil(() => GameObject.Find(Editor + "Input Window") != null, 5));
		Do("type " + Editor + "Input Window/InputField " + levelID, "click " + Editor + "Input Window/OK Button");
	}

	[Fact]
	public void EditorLoadsALevelChangesAScaleRunsItAndComesBack() {
		Boot();
		// Level files in persistent data win over the built-in ones.
		string levels = Path.Combine(data, "data", "levels");
		Directory.CreateDirectory(levels);
		// Map rows: the start row is y=1 with three wood tiles, and the palm stands alone at x=1,
		// y=0 with no tile under it.
		File.WriteAllText(Path.Combine(levels, "level_9.csv"), "settings(levelID=9)\n"
			+ "start(direction=right); tile_wood_1; totem_1(id=1),tile_wood_1,exit; tile_wood_1\n,palm(scale=1.5),\n");
		OpenEditorAndLoad("9");
		Assert.Equal(" Уровень: 9", Text(Editor + "Level Id"));
		Assert.Equal("Tiles: 3", Text(Editor + "Tiles Counter"));

		// The palm is looked up by construction type and then clicked by its object's name.
		ItemBase palm = System.Array.Find(Object.FindObjectsOfType<ItemBase>(), i => i.construction.type == ConstructionObject.Palm);
		Do("click Root/LevelEditor/Items/" + palm.name);
		Slider slider = Find(Editor + "Properties Editor/Scale Slider").GetComponent<Slider>();
		Assert.True(slider.gameObject.activeInHierarchy && slider.interactable);
		Assert.Equal(1.5f, slider.value);
		// The value is set directly rather than dragged; the run below shows it reached the saved
		// sheet.
		slider.value = 2f;

		Do("click " + Editor + "Run Button");
		Assert.True(RunUntil(() => Object.FindObjectOfType<LevelScript>() != null && LevelScript.levelMap != null, 5));
		Assert.Equal("9", LevelScript.levelMap.levelID);
		// The scale is written with two decimals, so 2 shows as 2.00.
		Assert.Contains("palm(scale=2.00)", PlayerPrefs.GetString("editing_level"));
		Assert.False(PlayerPrefs.HasKey("run_from_editor"));

		// On fresh progress Home stays disabled; the debug canvas leads back to the editor, which reopens the edited level.
		Assert.False(Find("Root/UI/Game/Top Panel/Home Button").GetComponent<Button>().interactable);
		Do("click Root/UI/NormalModeDebugCanvas/Levels Button");
		Assert.True(RunUntil(() => Object.FindObjectOfType<LevelEditor>() != null, 5));
		Engine.RunFrames(1);
		Assert.Equal(" Уровень: 9", Text(Editor + "Level Id"));
		// Coming back from a run, the editor reopens the edited level itself, so the id window
		// stays closed.
		Assert.False(Find(Editor + "Input Window").activeSelf);
		palm = System.Array.Find(Object.FindObjectsOfType<ItemBase>(), i => i.construction.type == ConstructionObject.Palm);
		Assert.Equal(2f, palm.scale);
	}

	[Theory]
	[InlineData("", "Level id is empty")]
	[InlineData("99", "Level 99 does not exist")]
	public void EditorAlertsWhenTheLevelCannotBeLoaded(string levelID, string error) {
		Boot();
		OpenEditorAndLoad(levelID);
		Assert.True(Find(Editor + "Alert Window").activeSelf);
		Assert.Equal(error, Text(Editor + "Alert Window/Error"));
		// A failed load leaves the shown level id blank.
		Assert.Equal("", Text(Editor + "Level Id"));
		Do("click " + Editor + "Alert Window/Button");
		Assert.False(Find(Editor + "Alert Window").activeSelf);
	}

	[Fact]
	public void EditorModeListsTheErrorsOfABrokenSheetAndReloadsAnother() {
		Boot();
		string broken = Path.Combine(data, "broken.csv");
		// The coin cell is column 2 on the sheet's second line, which is the [2, 1] in the
		// expected error.
		File.WriteAllText(broken, "settings(levelID=1)\nstart(direction=right); tile_wood_1; totem_1(id=1),frog,tile_wood_1; coin(x=1\n");
		PlayerPrefs.SetString("levelUrl", "file://" + broken);
		Open("LevelEditorMode");
		Assert.True(RunUntil(() => Text("Root/UI/EditorModeDebugCanvas/Errors") != "", 5));
		string errors = Text("Root/UI/EditorModeDebugCanvas/Errors");
		Assert.Contains("Unknown object name 'frog'", errors);
		Assert.Contains("Unclosed params list at [2, 1]", errors);
		// A sheet with errors places no hero.
		Assert.Null(Object.FindObjectOfType<Player>());

		string good = Path.Combine(data, "good.csv");
		File.WriteAllText(good, "settings(levelID=1)\nstart(direction=right); tile_wood_1; totem_1(id=1),tile_wood_1,exit; tile_wood_1\n");
		Do("type Root/UI/EditorModeDebugCanvas/Level Url file://" + good, "click Root/UI/EditorModeDebugCanvas/Reload Button");
		Assert.True(RunUntil(() => Object.FindObjectOfType<Player>() != null, 5));
		Assert.True(Object.FindObjectOfType<LevelScript>().levelEditorMode);
		Assert.Equal("file://" + good, PlayerPrefs.GetString("levelUrl"));
		// After a good load the error label no longer exists, so the lookup is null.
		Assert.Null(GameObject.Find("Root/UI/EditorModeDebugCanvas/Errors"));
	}
}
