using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-level hint: an optional text label and either a swiping hand turned toward the swipe
/// or a tapping hand.
/// </summary>
public class Tutorial : MonoBehaviour {

	public Text label;
	public GameObject swipeHand;
	public GameObject tapHand;

	/// <summary>
	/// The hand points the way the finger has to move on screen. In the isometric view map
	/// directions lie 45 degrees off the screen axes (Right is up-right, Up is up-left).
	/// </summary>
	public void ShowSwipeAnimation (MovementDirection direction, string text = null) {
		tapHand.SetActive(false);
		swipeHand.SetActive(true);
		float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		LevelScript level = FindObjectOfType<LevelScript>();
		if (level == null || level.mode != GameMode.ClassicRunner) {
			angle += 45;
		}
		swipeHand.transform.localRotation = Quaternion.Euler(0, 0, angle);
		ShowText(text);
	}

	public void ShowFingerTapAnimation (string text) {
		swipeHand.SetActive(false);
		tapHand.SetActive(true);
		ShowText(text);
	}

	public void Hide () {
		swipeHand.SetActive(false);
		tapHand.SetActive(false);
		label.gameObject.SetActive(false);
	}

	private void ShowText (string text) {
		label.gameObject.SetActive(!string.IsNullOrEmpty(text));
		label.text = text;
	}
}
