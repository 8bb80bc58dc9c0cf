// The game's services: DialogManager's cache, window count and top panel; ConfigManager's
// coin limits table; Localizer's table.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : GameTest {
	/// <summary>
	/// Passes create a callback that stores the GameObject it is handed, then advances the engine
	/// 30 frames so a creation that completes later is still caught. The result is null if the
	/// callback has not fired by then.
	/// </summary>
	static GameObject Created(System.Action<System.Action<GameObject>> create) {
		GameObject made = null;
		create(d => made = d);
		Engine.RunFrames(30);
		return made;
	}

	[Fact]
	public void DialogsAreCachedUntilClosedAndCountedWithTheTopPanelFollowingTheLastOne() {
		Open("Bootstrap");
		Assert.True(RunUntil(() => GameObject.FindObjectOfType<GameModeSelectionSceneScript>() != null, 10));
		Open("Map");
		GameObject topPanel = Find("Root/Dialogs/Top Panel");
		// The count is read before anything opens, so the later checks are relative to whatever
		// windows the Map scene already has open.
		int opened = DialogManager.numberOfOpenedWindows;

		GameObject shop = Created(h => DialogManager.CreateDialog(DialogManager.DialogType.Shop, h));
		Assert.Same(shop, Created(h => DialogManager.CreateDialog(DialogManager.DialogType.Shop, h)));
		GameObject alert = Created(h => DialogManager.CreateAlert("T", "M", "OK", h));
		Assert.NotSame(alert, Created(h => DialogManager.CreateAlert("T", "M", "OK", h)));

		DialogManager.PresentDialog(shop);
		DialogManager.PresentDialog(shop);
		Assert.Equal(opened + 1, DialogManager.numberOfOpenedWindows);
		Assert.True(shop.activeSelf && topPanel.activeSelf);
		Assert.Same(shop.GetComponent<dialogs.Dialog_Base>(), DialogManager.GetOpenedDialog(DialogManager.DialogType.Shop));
		// The top panel is inactive here, yet the next check expects it to have been moved to the
		// last sibling position.
		DialogManager.PresentDialog(alert);
		Assert.Equal(opened + 2, DialogManager.numberOfOpenedWindows);
		Assert.False(topPanel.activeSelf);
		Assert.Equal(topPanel.transform.parent.childCount - 1, topPanel.transform.GetSiblingIndex());

		DialogManager.CloseDialog(alert);
		Assert.True(topPanel.activeSelf);
		DialogManager.CloseDialog(shop);
		// Unity destroys objects at the end of the frame, so one frame must run before the closed
		// dialogs compare equal to null.
		Engine.RunFrames(1);
		Assert.Equal(opened, DialogManager.numberOfOpenedWindows);
		Assert.False(topPanel.activeSelf);
		Assert.Null(DialogManager.GetOpenedDialog(DialogManager.DialogType.Shop));
		Assert.True(shop == null && alert == null);
		// The Shop was closed, so its cache entry is gone and a fresh instance is expected.
		GameObject again = Created(h => DialogManager.CreateDialog(DialogManager.DialogType.Shop, h));
		Assert.True(again != null && again != shop);
	}

	// The update check and newer versions only are in ConfigTests.
	[Fact]
	public void APersistentCapacityFileReplacesTheWholeTableAndUnknownLevelsHaveNoCoins() {
		Directory.CreateDirectory(Path.Combine(data, "data"));
		// The rows read as level, capacity, placeholders, with a blank line between them that must
		// be skipped. For example, level 1 gives capacity 20 and placeholders 7.
		File.WriteAllText(Path.Combine(data, "data", "capacity.csv"), "1,20,7\n\n3,30,9\n");
		Open("Preloader");
		ConfigManager.LevelCoinsLimits one = ConfigManager.instance.GetLevelCoinsLimits("1");
		ConfigManager.LevelCoinsLimits three = ConfigManager.instance.GetLevelCoinsLimits("3");
		Assert.Equal(new[] { 20, 7, 30, 9 }, new[] { one.capacity, one.placeholders, three.capacity, three.placeholders });
		// Level 0 is not in the file. A zero here shows that the file replaced the table rather
		// than being merged into it.
		Assert.Equal(0, ConfigManager.instance.GetLevelCoinsLimits("0").capacity);
		Assert.Equal(0, ConfigManager.instance.GetLevelCoinsLimits("77").placeholders);
	}

	[Fact]
	public void LocalizerReadsTheDefaultColumnAndUnknownKeysKeepTheLabel() {
		Open("Preloader");
		Assert.Equal("Да", Localizer.LocalizedText("btn_yes"));
		Assert.Equal("Отмена", Localizer.LocalizedText("btn_cancel"));
		// The static lookup throws on an unknown key. A LocalizedText component given the same key
		// must instead leave its Text unchanged.
		Assert.Throws<KeyNotFoundException>(() => Localizer.LocalizedText("no_such_key"));

		GameObject label = new GameObject("Label", typeof(RectTransform), typeof(Text));
		label.GetComponent<Text>().text = "kept";
		label.AddComponent<LocalizedText>().key = "no_such_key";
		// A second Localizer must neither overwrite the label nor empty the table the first one
		// loaded.
		new GameObject("Second Localizer").AddComponent<Localizer>();
		Engine.RunFrames(2);
		Assert.Equal("kept", label.GetComponent<Text>().text);
		Assert.Equal("Да", Localizer.LocalizedText("btn_yes"));
	}
}
