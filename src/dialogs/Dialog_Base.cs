/*
 * Base for dialogs: empty lifecycle hooks for subclasses, and a closed event that DialogClosed
 * raises and then clears of all subscribers.
 */
using UnityEngine;

namespace dialogs {
	public class Dialog_Base : MonoBehaviour {

		public event System.Action<Dialog_Base> evDialogClosed;

		public bool hidesTopPanel;
		[HideInInspector] public DialogManager.DialogType dialogType;

		public virtual void DialogWillPresent () {
			
		}

		public virtual void DialogCreated () {
			
		}

		public virtual void DialogClosed () {
			if (evDialogClosed != null) {
				evDialogClosed(this);
			}
			evDialogClosed = null;
		}

	}

}
