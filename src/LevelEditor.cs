using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller of the level editor scene; drives the LevelEditorUI on the same object. It asks for a
/// level id, opens that level for editing, shows its id, tile count and errors, lets the user pick
/// an item (one per construction) to see its properties and change its scale, and runs the level in
/// the "Level" scene. Back from that run ("editing_level" is set) it reopens the edited level.
/// </summary>
public class LevelEditor : MonoBehaviour {

	/// <summary>
	/// The items of the open level are created under this object.
	/// </summary>
	public Transform itemsContainer;

	private LevelEditorUI ui;
	private LevelMap levelMap;
	private ItemBase selectedItem;

	void Start() {
		ui = GetComponent<LevelEditorUI>();

		if (PlayerPrefs.HasKey("editing_level")) {
			OpenLevel(PlayerPrefs.GetString("editing_level"));
		} else {
			AskForLevel();
		}
	}

	/// <summary>
	/// The "load level" button: asks for the id of the level to open.
	/// </summary>
	public void AskForLevel() {
		ui.ShowInputWindow("Level id:", LoadLevel);
	}

	private void LoadLevel(string levelID) {
		if (string.IsNullOrEmpty(levelID)) {
			ui.ShowErrorAlert("Level id is empty");
			return;
		}

		string text = ConfigManager.instance.LoadContentsForLevel(levelID);
		if (string.IsNullOrEmpty(text)) {
			ui.ShowErrorAlert("Level " + levelID + " does not exist");
			return;
		}

		OpenLevel(text);
	}

	private void OpenLevel(string text) {
		LevelMap map;
		try {
			map = new LevelMap(text, true);
		} catch (System.Exception e) {
			ui.ShowErrorAlert(e.Message);
			return;
		}

		levelMap = map;
		if (levelMap.errors.Count > 0) {
			ui.ShowErrorAlert(string.Join("\n", levelMap.errors.ToArray()));
		}

		ui.SetLevelID(levelMap.levelID);
		ui.SetNumberOfTiles(CountTiles());
		CreateItems();
	}

	private int CountTiles() {
		int count = 0;
		for (int f = 0; f < levelMap.size.floors; f++) {
			for (int h = 0; h < levelMap.size.height; h++) {
				for (int w = 0; w < levelMap.size.width; w++) {
					if (levelMap.floor[w, h, f] != null) {
						count++;
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// One item per construction, at its map point; a click on it selects it.
	/// </summary>
	private void CreateItems() {
		itemsContainer.DestroyAllChildren();
		selectedItem = null;
		ui.ShowItemsCreationPanel();

		for (int f = 0; f < levelMap.size.floors; f++) {
			for (int h = 0; h < levelMap.size.height; h++) {
				for (int w = 0; w < levelMap.size.width; w++) {
					Construction c = levelMap.constructions[w, h, f];
					if (c == null) {
						continue;
					}
					var o = new GameObject(c.type.ToString() + "_" + w + "_" + h + "_" + f);
					o.transform.SetParent(itemsContainer, false);
					o.transform.localPosition = new Vector3(w, f, h);
					var item = o.AddComponent<ItemBase>();
					item.construction = c;
					o.transform.localScale = c.scale * Vector3.one;
					o.AddComponent<Button>().onClick.AddListener(() => SelectItem(item));
				}
			}
		}
	}

	private void SelectItem(ItemBase item) {
		// Set first: showing the item moves the slider, which would otherwise rescale the previous one.
		selectedItem = item;
		ui.ShowItemPropertiesEditor(item);
	}

	/// <summary>
	/// Wired to the scale slider's onValueChanged.
	/// </summary>
	public void OnScaleSliderChanged(float value) {
		if (selectedItem != null && selectedItem.scales) {
			selectedItem.scale = value;
		}
	}

	/// <summary>
	/// The "run" button: the Level scene plays the edited level (LevelScript.Start reads these).
	/// </summary>
	public void RunLevel() {
		if (levelMap == null) {
			return;
		}
		PlayerPrefs.SetString("editing_level", levelMap.ConvertToCSV());
		PlayerPrefs.SetInt("run_from_editor", 1);
		PlayerPrefs.Save();
		ScenesTransitionScript.SwitchToScene("Level");
	}
}
