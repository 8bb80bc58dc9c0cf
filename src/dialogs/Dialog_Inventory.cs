using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using System.Linq;
using dialogs;

namespace dialogs
{
    /// <summary>
    /// Inventory of boosts: a two-row tray of slots plus equipment slots; items are dragged between
    /// them, and the first-time tutorial is driven here.
    /// </summary>
    public class Dialog_Inventory : Dialog_Base
    {
        //This will be associated with the GUI item in order for Dragable script to work correctly
        public GameObject inventoryItemPrefab;
        //This will be associated with the GUI item in order for InventoryItemTraySlot script to work correctly
        public GameObject inventoryItemSlotPrefab;
        /// <summary>
        /// Set this after unlocking an item. Dialog will check if was actually unlocked and show an animation
        /// </summary>
        [HideInInspector]
        public Boost.Type? unlockPendingBoost;
        /// <summary>
        /// This is set in the dialog's inspector. The GameObject is part of dialog's layout.
        /// </summary>
        public GameObject slots;
        public RectTransform[] equipementSlots;
        public RaycastBlocker raycastBlocker;
        public RectTransform tutorialPointer;
        public RectTransform tutorialHand;
        public Image tutorialFireIcon;

        private InventoryItem unlockPendingItem;
        /// <summary>
        /// Each of the two tray rows holds this many slots; 16 in all are filled in
        /// DialogWillPresent.
        /// </summary>
        private int slotsInRow = 8;
        private bool tutorialMode = false;
        /// <summary>
        /// closing = true invalidates "onDropInSlot" event. When only closing the dialog this method is called 
        /// every time an item is destroyed (ex: Dialog_BoostLevelUp)
        /// </summary>
        private bool closing = false;
        public void Awake(){
            unlockPendingBoost = null;
        }

        /// <summary>
        /// Called when an item is dropped on an equipment slot; it moves the item and saves the
        /// equipped state under the slot's area id.
        /// </summary>
        public void OnDragableItemDrop(GameObject item, Dropable slot)
        {
            //There should only be a boost here.
            var boostItem = item.GetComponent<InventoryItem>();

            boostItem.DropToEquippedInventorySlot(slot.transform as RectTransform);

            InventoryScript.instance.EquipBoost(boostItem.boost.type, slot.areaID);

            if (tutorialMode)
            {
                // Restores the clicks that tutorial step 4 disabled, then ends the tutorial.
                boostItem.GetComponent<Button>().enabled = true;
                boostItem.inventoryTraySlot.GetComponent<InventoryItemTraySlot>().boostInfoButton.enabled = true;
                BoostTutorialFinish();
            }
        }

        public void OnDragableItemRemoved(GameObject item, Dropable slot)
        {
            // While closing dialog do nothing
            if (closing) return;
			
			// Step 1. Reset the item.
			InventoryItem boostItem = item.GetComponent<InventoryItem>();
			boostItem.MoveToTraySlot(false);
			
			// Step 2. Save the Inventory change.
			InventoryScript.instance.UnequipBoost(boostItem.boost.type, slot.areaID);
        }

        public void OnBoostInfoButtonClick(InventoryItem item)
        {
            DialogManager.CreateDialog(
                DialogManager.DialogType.BoostLevelUp,
                delegate(GameObject dlg)
            {
                var dialogBoostInfo = dlg.GetComponent<Dialog_BoostLevelUp>();
                dialogBoostInfo.boost = item.boost;

                // The pointer is hidden before the tutorial check below, so it stays off once the
                // level-up dialog is open.
                tutorialPointer.gameObject.SetActive(false);

                // Pass special "tutorial mode" flag to the dialog depending on the state of this demo action:
                dialogBoostInfo.tutorialMode = false;

                if (tutorialMode)
                {
                    raycastBlocker.gameObject.SetActive(false);
                    // The free tutorial upgrade is offered only at level 1.
                    if (item.boost.level == 1)
                    {
                        // Set flag tutorial mode on
                        dialogBoostInfo.tutorialMode = true;
                    }
                    // When the level-up dialog closes, the drag step of the tutorial starts.
                    dialogBoostInfo.evDialogClosed += BoostTutorialStep_4;
                }

                DialogManager.PresentDialog(dlg);
            });
        }

        public void OnShopButtonClick()
        {
            DialogManager.PresentDialog(DialogManager.DialogType.Shop);
        }

        public void Close()
        {
            // Set before destroying children so OnDragableItemRemoved ignores the removals.
            this.closing = true;

            // Destroying is important so items have callbacks disabled from detroying them.
            slots.transform.GetChild(0).DestroyAllChildren();
            slots.transform.GetChild(1).DestroyAllChildren();
            foreach (var d in this.GetComponentsInChildren<Dropable>())
            {
                d.transform.DestroyAllChildren();
            }

            // Reset the dialog state.
            unlockPendingBoost = null; unlockPendingItem = null;

            DialogManager.CloseDialog(gameObject);
            // Cleared after closing so the next open handles removals again.
            closing = false;
        }

        public override void DialogCreated()
        {
            raycastBlocker.gameObject.SetActive(false);
            tutorialPointer.gameObject.SetActive(false);
            tutorialHand.gameObject.SetActive(false);
            tutorialFireIcon.gameObject.SetActive(false);

            // One tray slot and one item per boost, in the order of InventoryScript.boosts.
            foreach (var boost in InventoryScript.instance.boosts)
            {
                var slot = Instantiate(inventoryItemSlotPrefab, Vector3.zero, Quaternion.identity) as GameObject; // add empty slot
                AddInventoryItemSlot(slot);

                GameObject itemObject = Instantiate(inventoryItemPrefab, Vector3.zero, Quaternion.identity) as GameObject; // add item on slot
                var item = itemObject.GetComponent<InventoryItem>();
                item.boost = boost;
                item.inventoryTraySlot = slot.transform as RectTransform;

                if (item.boost.locked)
                {
                    item.GetComponent<Button>().interactable = false;
                }
                else
                {
                    item.GetComponent<Button>().interactable = true;
                    item.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // Clicking an item in the tray opens its info; clicking it when equipped
                        // sends it back to the tray.
                        if (item.transform.parent == item.inventoryTraySlot)
                        {
                            this.OnBoostInfoButtonClick(item);
                        }
                        else
                        {
                            item.MoveToTraySlot(false);
                        }
                    });

                }

                // Sets the new "boost info button"
                item.inventoryTraySlot.GetComponent<InventoryItemTraySlot>().item = item;
                item.inventoryTraySlot.GetComponent<InventoryItemTraySlot>().boostInfoButton.onClick.AddListener(() =>
                {
                    this.OnBoostInfoButtonClick(item);
                });
                item.inventoryTraySlot.GetComponent<InventoryItemTraySlot>().backgroundIcon.GetComponent<Button>().onClick.AddListener(() =>
                {
                    this.OnBoostInfoButtonClick(item);
                });

                // Each tray slot refreshes itself when its boost levels up.
                InventoryScript.instance.boostLevelUpEvent.AddListener(
                    item.inventoryTraySlot.GetComponent<InventoryItemTraySlot>().OnBoostLevelUp
                );

                // check if boost is in slot, place it appropriately
                int? index = InventoryScript.instance.GetEquipementSlot(boost.type);
                if (index == null)
                {
                    // Keep the item in the other area (tray)
                    item.MoveToTraySlot(false);
                }
                else
                {
                    // We have a new equipement slot.
                    item.MoveToEquippedInventorySlot(equipementSlots[index.Value]);
                }

                // Set draggable options. Locked boosts should not be dragable.
                if (item.boost.locked)
                {
                    item.GetComponent<Dragable>().enabled = false;
                }
                else
                {
                    item.GetComponent<Dragable>().enabled = true;
                }

                // Set the dragable parent in such a way in such a way that it comes over this dialog's layout controls.
                item.GetComponent<Dragable>().parentOnDragging = base.transform;
            }
        }

    public override void DialogWillPresent()
    {
        // Add more empty slots to fill a complete row if we need
        while (slots.transform.GetChild(0).childCount + slots.transform.GetChild(1).childCount < slotsInRow * 2)
        {
            var slot = Instantiate(inventoryItemSlotPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            AddInventoryItemSlot(slot);
            var item = (Instantiate(inventoryItemPrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<InventoryItem>();
            item.boost = null;
            item.inventoryTraySlot = slot.transform as RectTransform;
            item.MoveToTraySlot(false);

            // Deactivate dragging for empty items
            item.GetComponent<Dragable>().enabled = false;
        }

        // Check if there's an unlock animation due.
        if (unlockPendingBoost != null)
        {
            // This improves search speed since only items that need to be animated will be checked.
            foreach (var inventoryItem in this.slots.GetComponentsInChildren<InventoryItem>
                (true))
            {
                if (inventoryItem.boost != null &&
                    inventoryItem.boost.type == this.unlockPendingBoost.Value)
                {
                    // Only items of the pending type animate; placeholder items with a null boost
                    // are skipped.
                    inventoryItem.PlayUnlockAnimation();
                }
            }
        }

        // Check and setup the tutorial mode: at least one boost is unlocked and haven't been here before
        bool anyUnlockedBoostExists = false;
        foreach (var boost in InventoryScript.instance.boosts)
        {
            if (boost.locked == false)
            {
                anyUnlockedBoostExists = true;
            }
        }

        bool boostTutorialFinished = false;
        // A missing key means the tutorial has not finished.
        if (PlayerPrefs.HasKey("boost_tutorial_finished")) {
            boostTutorialFinished = PlayerPrefs.GetInt("boost_tutorial_finished") == 1;
        }

        tutorialMode = false;
        if (boostTutorialFinished == false)
        {
            if (anyUnlockedBoostExists)
            {
                this.tutorialMode = true;
            }
        }


        if (tutorialMode)
        {
            // Setup the action
            // First row
            var firstRow = (RectTransform)this.slots.transform.GetChild(0);
            // First slot in the first row
            RectTransform firstSlot = (RectTransform)firstRow.transform.GetChild(0);
            InventoryItem item = firstSlot.gameObject.GetComponent<InventoryItemTraySlot>().item;

            // Stops the tutorial setup when the first slot has no item.
            if (item == null)
            {
                return;
            }

            // Level 1 starts with the upgrade step; level 2 means the upgrade happened but not the
            // equip, so the drag step resumes.
            if (item.boost.level == 1)
            {
                BoostTutorialStep_1(item.gameObject);
            }
            else if (item.boost.level == 2)
            {
                BoostTutorialStep_4(null);
            }
        }
    }

    /// <summary>
    /// Tutorial step 1: only the first item can be clicked, and dragging it is turned off so the
    /// player opens its info.
    /// </summary>
    private void BoostTutorialStep_1(GameObject clickableObject)
    {
        raycastBlocker.gameObject.SetActive(true);
        raycastBlocker.allowedItems = new GameObject[] { clickableObject };

        // Ticked source is not draggable.
        clickableObject.GetComponent<Dragable>().draggingEnabled = false;

        tutorialPointer.gameObject.SetActive(true);
        tutorialPointer.localPosition = new Vector3(-419f, -278f, 0f);
        tutorialPointer.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -135.59f));
    }

    /// <summary>
    /// Tutorial step 4: shows a looping hand animation dragging the first boost to equipment slot
    /// 0, and allows only those two objects through the blocker.
    /// </summary>
    private void BoostTutorialStep_4(Dialog_Base fromDialog)
    {
        raycastBlocker.gameObject.SetActive(true);

        // From dialog boost level up we invoked this method as callback when closing the dialog.
        if (fromDialog != null)
        {
            // Dettach the callback.
            fromDialog.evDialogClosed -= BoostTutorialStep_4;
        }

        // First row
        var firstRow = (RectTransform)slots.transform.GetChild(0);
        // First slot in the first row
        RectTransform firstSlot = (RectTransform)firstRow.transform.GetChild(0);
        var inventoryItemTraySlot = firstSlot.gameObject.GetComponent<InventoryItemTraySlot>();
        InventoryItem dragableInventoryItem = inventoryItemTraySlot.item;

        // It can be dragable now. Panel to elixir slot.
        dragableInventoryItem.GetComponent<Dragable>().draggingEnabled = true;

        // Disable the click on the item slot to show levelup boost info, we need to drag instead.
        dragableInventoryItem.GetComponent<Button>().enabled = false;
        // Info clicks are disabled so the only allowed action is the drag.
        inventoryItemTraySlot.boostInfoButton.enabled = false;

        // Enable the target slot to interaction.
        RectTransform elixirSlot = equipementSlots[0];

        raycastBlocker.allowedItems = new GameObject[] { firstSlot.gameObject, elixirSlot.gameObject };

        tutorialHand.gameObject.SetActive(true);

        // Will be used for counting in steps.
        Vector3 initialHandPosition = tutorialHand.transform.localPosition;

        // The target position on (step 1), just by the boost slot we want to tick.
        Vector3 step1pos = new Vector3(-460f, -230f, 0f);
        // Pressing on it (step 2).
        Vector3 step2pos = new Vector3(-160f, 120f, 0f);
        // Dragging to the elixir slot (step 3)
        Vector3 step3pos = new Vector3(-150f, 110f, 0f);
        // Release it above elixir slot (step 4).
        Vector3 step4pos = new Vector3(150f, -190f, 0f);

        // Fade out effect after releasing the fake click.
        Color initialHandColor = tutorialHand.GetComponent<Image>().color;
        var hiddenHandColor = initialHandColor;
        hiddenHandColor.a = 0;

        // It will always be hidden.
        Color initialFireIconColor = tutorialFireIcon.GetComponent<Image>().color;
        var hiddenFireIconColor = initialFireIconColor;
        hiddenFireIconColor.a = 0;

        // A step 4 run again reuses the dialog's one Lerper, which BoostTutorialFinish removes.
        Lerper lerper = this.GetComponent<Lerper>();
        if (lerper == null)
        {
            lerper = this.gameObject.AddComponent<Lerper>();
        }

        // Hidden until step1's first callback shows them.
        tutorialHand.gameObject.SetActive(false);
        tutorialFireIcon.gameObject.SetActive(false);

        // Declared early so step1 and step3 can capture them before they are assigned below.
        System.Action<Vector3, bool> step2 = null;
        System.Action<Vector3, bool> step4 = null;

        var step1 = new System.Action<Vector3, bool>(
            (val, finished) =>
            {
                // Only after step 4 is disabled.
                if (tutorialHand.gameObject.activeSelf == false)
                {
                    tutorialHand.gameObject.SetActive(true);
                }

                tutorialHand.transform.localPosition = Vector3.Lerp(initialHandPosition, step1pos, val.x);
                tutorialHand.transform.localScale = Vector3.Lerp(1.2f * Vector3.one, Vector3.one, val.x);
                if (finished)
                {
                    // Turn on the hand icon and sets it on hand position.
                    tutorialFireIcon.gameObject.SetActive(true);
                    tutorialFireIcon.transform.localPosition = tutorialHand.transform.localPosition;
                    tutorialFireIcon.transform.localScale = 1.4f * Vector3.one;

                    // Second argument set: 1 second with a 0.5 second delay, as opposed to the
                    // four-argument calls.
                    lerper.Lerp(Vector3.zero, Vector3.one, 1f, false, 0.5f, step2);
                }
            }
        );

        var step3 = new System.Action<Vector3, bool>(
            (val, finished) =>
            {
                tutorialHand.transform.localScale = Vector3.Lerp(Vector3.one, 1.2f * Vector3.one, val.x);
                tutorialHand.transform.localPosition = Vector3.Lerp(step2pos, step3pos, val.x);
                if (finished)
                {
                    // Step 4 moves the hand to the slot over 3 seconds while fading it and the
                    // icon to alpha 0.
                    lerper.Lerp(Vector3.zero, Vector3.one, 3f, false, 0f, step4);
                }
            }
        );

        step2 = new System.Action<Vector3, bool>(
            (val, finished) =>
            {
                tutorialHand.transform.localPosition = Vector3.Lerp(step1pos, step2pos, val.x);
                tutorialFireIcon.transform.localPosition = tutorialHand.transform.localPosition;
                if (finished)
                {
                    lerper.Lerp(Vector3.zero, Vector3.one, 3f, step3);
                }
            }
        );

        step4 = new System.Action<Vector3, bool>(
            (val, finished) =>
            {
                tutorialHand.transform.localPosition = Vector3.Lerp(step3pos, step4pos, val.x);
                tutorialHand.GetComponent<Image>().color = Color.Lerp(initialHandColor, hiddenHandColor, val.x);
                tutorialFireIcon.GetComponent<Image>().color = Color.Lerp(initialFireIconColor, hiddenFireIconColor, val.x);
                if (finished)
                {
                    // Hide the "hand + mouse pad" icon.
                    tutorialFireIcon.gameObject.SetActive(false);

                    // Reset colors.
                    tutorialFireIcon.GetComponent<Image>().color = initialFireIconColor;
                    tutorialHand.gameObject.SetActive(false);
                    tutorialHand.GetComponent<Image>().color = initialHandColor;

                    // Restart the sequence after a small break
                    lerper.Lerp(Vector3.zero, Vector3.one, 3f, false, 2f, step1);
                }
            }
        );

        lerper.Lerp(Vector3.zero, Vector3.one, 2f, step1);

    }

    /// <summary>
    /// Step 6. Turn off the tutorial mode. Once the dialog is closed we don't have more tutorial to offer.
    /// </summary>
    private void BoostTutorialFinish()
    {
        Lerper lerper = this.GetComponent<Lerper>();
        if (lerper != null)
        {
            // Stop any "lerping" just in case.
            lerper.Stop();
            // Turn it off.
            Destroy(lerper);
        }

        // Hide the tutorial components view.
        tutorialHand.gameObject.SetActive(false);
        tutorialFireIcon.gameObject.SetActive(false);

        // Mark the state of the dialog for next time.
        PlayerPrefs.SetInt("boost_tutorial_finished", 1);

        raycastBlocker.gameObject.SetActive(false);

        this.tutorialMode = false;
    }

    /// <summary>
    /// Fills the first row, then the second; when both hold 8 the slot is left unparented.
    /// </summary>
    private void AddInventoryItemSlot(GameObject slot)
        {
            // Find any free slot
            var row = slots.transform.GetChild(0);
            if (row.childCount >= slotsInRow)
            {
                row = slots.transform.GetChild(1);
                if (row.childCount >= slotsInRow)
                {
                    row = null;
                }
            }

            if (row != null)
            {
                slot.transform.SetParent(row);
                slot.transform.localScale = Vector3.one;
                slot.transform.localPosition = Vector3.zero;
            }
        }
    }
}
