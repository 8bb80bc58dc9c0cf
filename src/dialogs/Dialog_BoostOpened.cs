/*
 * Shows an opened boost's big icon and localized name; assigning openedBoost redraws both at once,
 * and a null boost clears the sprite and the label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dialogs
{
    public class Dialog_BoostOpened : Dialog_Base
    {
		
		public Image iconRef;
		public Text boostNameLabelRef;
		
		private Boost _openedBoost;
		public Boost openedBoost
		{
			get{
				return _openedBoost;
			}
			set{
				_openedBoost = value;
				this.Refresh();
			}
		}
		
		private void Refresh()
		{
			this.UpdateIcon();
			this.UpdateLabel();
		}
		
		private void UpdateIcon()
		{
			if(_openedBoost == null)
			{
				iconRef.sprite = null;
			}
			else
			{
				// The boost type's integer value indexes bigIcons, so that array needs a sprite at
				// every index the type values reach.
				iconRef.sprite = InventoryScript.instance.bigIcons[(int)_openedBoost.type];
			}
		}
		
		private void UpdateLabel()
		{
			if(_openedBoost == null)
			{
				boostNameLabelRef.text = string.Empty;
			}
			else
			{
				boostNameLabelRef.text = Localizer.LocalizedText(_openedBoost.name);
			}
		}
		
        public void OnCloseButtonClick()
        {
           
            DialogManager.CloseDialog(gameObject);
        }
    }
}
