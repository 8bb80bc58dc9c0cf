/*
 * Drives the level editor's panels: the properties editor, the error alert, an input prompt and
 * the level id and tile count labels. Start points the canvas at the camera tagged "UI Camera" and
 * wires the alert's close button once; the prompt is rewired on each call so its OK and Cancel
 * buttons answer only the latest caller.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelEditorUI : MonoBehaviour {

	public GameObject propertiesEditor;
	public GameObject itemsPanel;

	public Slider scaleSliderRef;

	public RectTransform alertWindow;
	public RectTransform inputWindow;

	public Text levelIdLabel;
	
	public Text tilesCounter;

	void Start() {
		GetComponentInChildren<Canvas>().worldCamera = GameObject.FindGameObjectWithTag ("UI Camera").GetComponent<Camera>();
		// Clearing only depth leaves what was drawn earlier in the frame visible behind the UI.
		GetComponentInChildren<Canvas>().worldCamera.clearFlags = CameraClearFlags.Depth;


		Button btn = alertWindow.Find ("Button").GetComponent<Button> ();
		
		btn.onClick.AddListener (() => { 
			alertWindow.gameObject.SetActive(false);
		});
	}

	public void ShowItemPropertiesEditor(ItemBase item) {
		propertiesEditor.SetActive (true);

		scaleSliderRef.interactable = item.scales;

		// A non-scaling item leaves the slider disabled and at whatever value it last held.
		if (item.scales) {
			scaleSliderRef.value = item.scale;
		}
	}

	public void ShowItemsCreationPanel() {
		propertiesEditor.SetActive (false);
	}

	public void ShowErrorAlert (string error) {
		alertWindow.gameObject.SetActive (true);
		// Children are looked up by name, so renaming "Error" in the hierarchy breaks this lookup.
		alertWindow.Find ("Error").GetComponent<Text> ().text = error;
	}

	public void SetLevelID(string id) {
		levelIdLabel.text = " Уровень: " + id;
	}

	public void SetNumberOfTiles(int cnt) {
		tilesCounter.text = "Tiles: " + cnt.ToString ();
	}

	public void ShowInputWindow(string message, System.Action<string> onInput, System.Action onClose = null) {
		Text title = inputWindow.Find ("Message").GetComponent<Text>();
		InputField input = inputWindow.Find ("InputField").GetComponent<InputField> ();
		Button okButton = inputWindow.Find ("OK Button").GetComponent<Button> ();
		Button cancelButton = inputWindow.Find ("Cancel Button").GetComponent<Button> ();

	
		inputWindow.gameObject.SetActive (true);

		title.text = message;
		input.text = string.Empty;

		// A window shown again before a click answers only the newest prompt.
		okButton.onClick.RemoveAllListeners ();
		cancelButton.onClick.RemoveAllListeners ();
		okButton.onClick.AddListener (() => 
		{ 
			// Either click clears both buttons, dropping the handlers and the callbacks they
			// captured; the text is read at click time, after the window is hidden.
			okButton.onClick.RemoveAllListeners ();
			cancelButton.onClick.RemoveAllListeners ();

			inputWindow.gameObject.SetActive (false);

			if (onInput != null)
				onInput (input.text); 

		});

	
		cancelButton.onClick.AddListener (() => 
		{  
			okButton.onClick.RemoveAllListeners ();
			cancelButton.onClick.RemoveAllListeners ();

			inputWindow.gameObject.SetActive (false);

			if (onClose != null) 
				onClose (); 

		});
	}
}
