/*
 * Menu actions that load the editor scene, or clear the run_from_editor key and load the Level
 * scene.
 */
using UnityEngine;

public class GameModeSelectionSceneScript : MonoBehaviour {

	public GameModeSelectionSceneScript () {}

	public void RunEditor() {
		ScenesTransitionScript.SwitchToScene("LevelEditorScene");
	}

	public void RunGame() {
		PlayerPrefs.DeleteKey("run_from_editor");
		ScenesTransitionScript.SwitchToScene("Level");
	}
}
