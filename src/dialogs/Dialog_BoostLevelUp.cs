using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;

namespace dialogs
{
    /// <summary>
    /// Upgrade window for one boost: shows name, description, icon, a level bar and the price of
    /// the next level, and runs the level-up steps of the first-time tutorial.
    /// </summary>
    public class Dialog_BoostLevelUp : Dialog_Base
    {
		public Text boostNameLabel;
		public Text boostDescriptionText;
		public Button buttonLevelUp;
        public Button buttonCloseDialog;
		public Image boostIcon;
		public Image filler;

        /// <summary>
        /// Tutoral will not show each time dialog is opened. Used only once.
        /// Set from Dialog_Inventory
        /// </summary>
        [HideInInspector]
        public bool tutorialMode;
        public RaycastBlocker raycastBlocker;
        public RectTransform tutorialPointer;
		
		
		private Boost _boost;
		public Boost boost
		{
			get{
				return _boost;
			}
			set{
				_boost = value;
				if (_boost == null) {
					return;
				}

				boostNameLabel.text = Localizer.LocalizedText(boost.name);
				boostDescriptionText.text = Localizer.LocalizedText(boost.description);
				
				// bigIcons is indexed by the boost type's enum value, so its order must follow
				// Boost.Type.
				boostIcon.sprite = InventoryScript.instance.bigIcons[(int)_boost.type];
				
				this.RefreshControls();
			}
		}
		
		private void RefreshControls()
		{
			if(boost.MaxLevelReached())
			{
				
				filler.fillAmount = 1.0f;
				
				buttonLevelUp.interactable = false;
				buttonLevelUp.transform.FindChild("Disabled").GetComponent<Text>().enabled = true;
				buttonLevelUp.transform.FindChild("Price").GetComponent<Text>().enabled = false;
			}
			else
			{
				buttonLevelUp.interactable = true;
				// The bar has Boost.MaxLevel (nine) steps: level 3 gives 3 * (1/9), about a third full;
				// a full bar is drawn only in the max-level branch above.
				filler.fillAmount = boost.level * (1.0f / Boost.MaxLevel);
				
				buttonLevelUp.transform.FindChild("Disabled").GetComponent<Text>().enabled = false;
				buttonLevelUp.transform.FindChild("Price").GetComponent<Text>().enabled = true;

				// The first upgrade during the tutorial shows "Free" instead of the store price,
				// matching the click handler that skips the purchase for this case.
				if (tutorialMode && boost.level == 1) {
				                     
					// This is free and guaranteed.
					buttonLevelUp.transform.FindChild("Price").GetComponent<Text>().text = "Free";

				}
				else {
					// The price is looked up by the id for the current level, so each level maps
					// to its own store item.
					buttonLevelUp.transform.FindChild("Price").GetComponent<Text>().text = (StoreInfo.GetItemByItemId(Shop.GetBoostLevelUpId(boost.level)) as PurchasableVirtualItem).PurchaseType.GetPrice();
				}
			}
		}
		
		/// <summary>
		/// Fires for every boost that levels up; only the boost shown here triggers a refresh.
		/// </summary>
		private void OnBoostLevelUpEvent(Boost.Type bt, int level)
		{
			if(_boost != null && _boost.type == bt)
			{
				this.RefreshControls();
			}
		}
			
		public override void DialogCreated()
		{
			base.DialogCreated();

            tutorialPointer.gameObject.SetActive(false);
            raycastBlocker.gameObject.SetActive(false);

			// Subscribed at creation and removed in Close, so each opened dialog adds exactly one
			// listener.
			InventoryScript.instance.boostLevelUpEvent.AddListener(this.OnBoostLevelUpEvent);
		}
		
		public void Close()
		{
			DialogManager.CloseDialog(gameObject);
			
			// Without removal the inventory event would keep calling into a closed dialog.
			InventoryScript.instance.boostLevelUpEvent.RemoveListener(this.OnBoostLevelUpEvent);
		}
		
		public void OnLevelUpButtonClick()
		{
			try 
			{
                // Tutorial path: level 1 to 2 is granted without a store purchase, then the
                // pointer moves to the close button.
                if (tutorialMode && boost.level == 1)
                {
                    // Only store the purchase.
                    // NOT deducting coins for tutorial.

                    InventoryScript.instance.LevelBoostUp(_boost.type);
                    BoostTutorialStep_3();
                }
                else
                {
				//With store product catalog in Soomla, LevelUp of boost is actually buying upgrades 
                // for boosts (lazyer-faster-more).

				//Do the actual purchase through store.  if succeeded, you want to do the visual 
				//update to boost // effectively invoking BoostLevelUpEvent.
                    StoreInventory.BuyItem(Shop.GetBoostLevelUpId(boost.level));

					// Reached only if BuyItem did not throw, so the level rises only after a
					// successful purchase.
					InventoryScript.instance.LevelBoostUp(_boost.type);
				}

				//Would only get here if things went ok.
				
			}
			//The only exception that might be catched here is InsufficientFundsException. Actually expanding
			//the store with many virtual items has the same issue. How do you get out of that? - just have very
			//descriptive dialog box notifying the player. 
			catch(InsufficientFundsException)
			{
				DialogManager.Alert(
					Localizer.LocalizedText("alert_not_enough_coins_title"),
					Localizer.LocalizedText("alert_not_enough_coins_msg"),
					Localizer.LocalizedText("alert_not_enough_coins_btn"),
					delegate(Dialog_Alert alert, int buttonIndex) {
					// Button index 1 opens the shop; any other button just dismisses the alert.
					if(buttonIndex == 1)
					{
						DialogManager.PresentDialog(DialogManager.DialogType.Shop);
					}
				});
			}
		}

        public override void DialogWillPresent()
        {
            // The blocker and pointer follow tutorialMode on every presentation, so a normal open
            // hides them again.
            raycastBlocker.gameObject.SetActive(tutorialMode);
            tutorialPointer.gameObject.SetActive(tutorialMode);

            this.RefreshControls();

            if (tutorialMode == true)
            {
                hidesTopPanel = true;
                BoostTutorialStep_2();
            }
            else
            {
                hidesTopPanel = false;
            }
        }

        private void BoostTutorialStep_2()
        {
            // Only the level-up button stays clickable while the blocker is active.
            raycastBlocker.allowedItems = new GameObject[] { buttonLevelUp.gameObject };

            tutorialPointer.gameObject.SetActive(true);

            tutorialPointer.localPosition = new Vector3(410f, -422f, 0f);
            tutorialPointer.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -135.59f));
        }

        private void BoostTutorialStep_3()
        {
            // After the free upgrade only the close button stays clickable, which sends the player
            // back to the inventory tutorial.
            raycastBlocker.allowedItems = new GameObject[] { buttonCloseDialog.gameObject };

            tutorialPointer.gameObject.SetActive(true);
            tutorialPointer.localPosition = new Vector3(500f, 200f, 0f);
            tutorialPointer.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -135.59f));
        }
	}
}
