/*
 * Shows the level-cleared dialog and passes its next-level and restart clicks on as events that
 * carry the dialog's GameObject. The restart button is hidden in tutorial mode, so tutorialMode
 * must be set before DialogWillPresent runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dialogs {		
	public class Dialog_LevelCleared : Dialog_Base {
		private Transform         restartLevelButton;
		[HideInInspector]public bool  tutorialMode;

		public event System.Action<GameObject> evLevelClearedDialog_RestartLevel;
		public event System.Action<GameObject> evLevelClearedDialog_NextLevel;

		public void OnNextLevelButton ()
		{
			if (this.evLevelClearedDialog_NextLevel != null) {
				this.evLevelClearedDialog_NextLevel(this.gameObject);
			}
		}

		public void OnRestartLevelButton ()
		{
			if (this.evLevelClearedDialog_RestartLevel != null) {
				this.evLevelClearedDialog_RestartLevel(this.gameObject);
			}
		}

		public void SetReward (int reward)
		{
			// For example, a reward of 50 is shown as "+ 50".
			this.transform.Find("Window/Reward Label").GetComponent<UnityEngine.UI.Text>().text = "+ " + reward.ToString();
		}
			
		public override void DialogWillPresent ()
		{
			base.DialogWillPresent();

			this.restartLevelButton = this.transform.Find("Window/Buttons/Restart");
			this.restartLevelButton.gameObject.SetActive (!(this.tutorialMode));
		}
	}
}
