/*
 * Quit confirmation dialog. DialogCreated adds listeners to the continue and quit buttons, and
 * DialogClosed removes them. willQuit records which button closed the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dialogs {
	public class Dialog_Quit : Dialog_Base {

		public bool willQuit { get; private set; }

		private UnityEngine.UI.Button         continueButton;
		private UnityEngine.UI.Button         quitButton;

		public override void DialogCreated ()
		{
			base.DialogCreated();

			this.continueButton = this.transform.Find("Window/Continue Button").GetComponent<UnityEngine.UI.Button>();
			this.quitButton = this.transform.Find("Window/Quit Button").GetComponent<UnityEngine.UI.Button>();

			this.continueButton.onClick.AddListener(() => {
					this.willQuit = false;
					DialogManager.CloseDialog(this.gameObject);
				});
			// The dialog is closed before Application.Quit, so the close handling runs first; in
			// the editor the quit call has no effect.
			this.quitButton.onClick.AddListener(() => {
					this.willQuit = true;
					DialogManager.CloseDialog(this.gameObject);
					Application.Quit();
				});
		}

		public override void DialogClosed ()
		{
			base.DialogClosed();

			this.continueButton.onClick.RemoveAllListeners();
			this.quitButton.onClick.RemoveAllListeners();
		}
	}
}
