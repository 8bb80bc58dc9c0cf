/*
 * Pause dialog that passes its play and home button clicks on as events carrying its GameObject;
 * an event with no subscribers is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dialogs {
	public class Dialog_PausedGame : Dialog_Base {
		public UnityEngine.UI.Button            homeButton;

		public event System.Action<GameObject> evPausedGameDialog_ShouldUnpauseGame;
		public event System.Action<GameObject> evPausedGameDialog_ShouldGoHome;

		public void OnPlayButton ()
		{
			if (this.evPausedGameDialog_ShouldUnpauseGame != null) {
				this.evPausedGameDialog_ShouldUnpauseGame(this.gameObject);
			}
		}

		public void OnHomeButton ()
		{
			if (this.evPausedGameDialog_ShouldGoHome != null) {
				this.evPausedGameDialog_ShouldGoHome(this.gameObject);
			}
		}
	}
}
