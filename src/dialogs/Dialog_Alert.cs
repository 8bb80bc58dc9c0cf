/*
 * An alert dialog with a title, a message, an optional icon and two buttons. Awake finds its child
 * widgets by fixed paths, and DialogWillPresent picks the simple or coins action button from
 * buttonType and wires it. Either button calls alertCloseHandler, with index 0 for the close
 * button or 1 for the action button, then has DialogManager close the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dialogs {
	public class Dialog_Alert : Dialog_Base {

		public UnityEngine.UI.Text message { get; private set;}
		public UnityEngine.UI.Text title { get; private set;}
		private Button _closeButton;
		private Button _actionButtonSimple, _actionButtonCoins;
		private Button _actionButton;
		private string _actionButtonText;
		private UnityEngine.UI.Image _iconImage;

		private Sprite _icon;
		public Sprite icon {
			get { return _icon; }
			set {
				_icon = value; 
				RefreshIcon();
			}
		}
		/// <summary>
		/// The button is only updated once DialogWillPresent has chosen it, which reapplies any
		/// text set earlier. Null or empty text hides the action button.
		/// </summary>
		public string actionButtonText {
			get {
				return _actionButtonText;
			}
			set { 
				_actionButtonText = value;
				if (_actionButton != null) {
					_actionButton.transform.Find ("Text").GetComponent<UnityEngine.UI.Text> ().text = _actionButtonText;
					_actionButton.gameObject.SetActive(!string.IsNullOrEmpty(_actionButtonText));
				}
			}
		}

		public CloseHandler alertCloseHandler;
		public bool hideCloseButton;

		public enum ActionButtonType {
			Simple,
			Coins
		}
		public ActionButtonType buttonType;
		
		public delegate void CloseHandler (Dialog_Alert alert, int buttonIndex);

		void Awake () {
			message = base.transform.Find ("Window/Message").GetComponent<UnityEngine.UI.Text>();
			title = base.transform.Find ("Window/Title").GetComponent<UnityEngine.UI.Text>();
			_closeButton = base.transform.Find ("Window/Close Button").GetComponent<Button>();
			_actionButtonSimple = base.transform.Find ("Window/Action Button Simple").GetComponent<Button>();
			_actionButtonCoins = base.transform.Find ("Window/Action Button Coins").GetComponent<Button>();
			_iconImage = base.transform.Find ("Window/Icon").GetComponent<Image>();
			// Awake runs once per instance, so this listener is added only once.
			_closeButton.onClick.AddListener(() => {
				CloseDialogWithButtonIndex(0);
			});
		}
		public override void DialogWillPresent() {
			base.DialogWillPresent();
			if(this.buttonType == ActionButtonType.Simple) {
				_actionButton = _actionButtonSimple;
			} else if (this.buttonType == ActionButtonType.Coins) {
				_actionButton = _actionButtonCoins;
			}
			_actionButton.gameObject.SetActive(true);
			// Cleared first, so presenting the same instance twice still closes it once per click.
			_actionButton.onClick.RemoveAllListeners();
			_actionButton.onClick.AddListener(() => {
				CloseDialogWithButtonIndex (1);
			});

			this.actionButtonText = this._actionButtonText;
			// This flag can only hide the close button; nothing here shows it again.
			if (this.hideCloseButton) {
				_closeButton.gameObject.SetActive(false);
			}
			RefreshIcon();
		}

		/// <summary>
		/// The handler runs before the dialog is closed.
		/// </summary>
		void CloseDialogWithButtonIndex (int index) {
			if (alertCloseHandler != null) {
				alertCloseHandler(this, index);
			}
			DialogManager.CloseDialog(gameObject);
		}

		void RefreshIcon () {
			if (this.icon != null) {
				_iconImage.gameObject.SetActive(true);
				_iconImage.sprite = this.icon;
			} else {
				_iconImage.gameObject.SetActive(false);
			}
		}

	}

}
