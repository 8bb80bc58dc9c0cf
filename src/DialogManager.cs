/*
 * Manages modal dialogs under this canvas through a static singleton. CreateDialog loads a dialog
 * prefab from an asset bundle, instantiates it under this object and caches one instance per type
 * (alerts excepted), then hands it to a callback. PresentDialog activates the dialog on top,
 * records it as open, hides the main game UI and shows or hides the top panel to suit the dialog.
 * CloseDialog reverses this and destroys the instance. Every static member goes through the
 * instance set in Awake, so a manager must have woken before any of them is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using dialogs;
using UnityEngine;
using UnityEngine.UI;
using Graphic = UnityEngine.UI.Graphic;

/// <summary>
/// Handles operation with dialogs, which are scene childs  
/// </summary>
public class DialogManager : MonoBehaviour, IUICameraAttachable
{
    /// <summary>
    /// Read by AttachUICamera: true makes the UI camera clear to a solid colour, false makes it
    /// clear only depth so dialogs draw over what is already rendered.
    /// </summary>
    public bool clearUICamera = true;
	public GameObject MainGameUI;
	public GameObject topPanel;
	/// <summary>
	/// Set by the first manager to wake; later copies leave it unchanged.
	/// </summary>
	private static DialogManager instance;
    /// <summary>
    /// Non-alert dialogs now presented, in presentation order; after a close, the last entry
    /// decides whether the top panel shows.
    /// </summary>
    private List<Dialog_Base> openedDialogs;
    /// <summary>
    /// One instance per dialog type, added on creation and removed on close, so an instance is
    /// reused only until its dialog is closed; alerts are never stored.
    /// </summary>
    private Dictionary<DialogType, GameObject> createdDialogs; 

	/// <summary>
	/// Presents minus closes, alerts included; presenting a type that is already open does not add
	/// to it.
	/// </summary>
	private int totalOpenedWindows = 0;

    public void AttachUICamera(Camera uicamera)
    {
        GetComponent<Canvas>().worldCamera = uicamera;
        if(clearUICamera)
            uicamera.clearFlags =  CameraClearFlags.SolidColor;
        else
            uicamera.clearFlags = CameraClearFlags.Depth; // on top of game UI
    }

	/// <summary>
	/// Only the first manager sets the singleton and creates the collections; a second copy stays
	/// alive with both lists null.
	/// </summary>
	public void Awake()
	{
		if (instance == null) 
		{
			instance = this;
		    openedDialogs = new List<Dialog_Base>();
		    createdDialogs = new Dictionary<DialogType, GameObject>();
		}

	}

    /// <summary>
    /// Needs a scene object tagged "UI Camera" that carries a Camera when this starts.
    /// </summary>
    void Start()
    {
        var uicamera = GameObject.FindGameObjectWithTag("UI Camera").GetComponent<Camera>();
        AttachUICamera(uicamera);
    }

	public static int numberOfOpenedWindows{
		get{
			return instance.totalOpenedWindows;
		}
	}
    
    public IEnumerator PresentDialogWithDelay(GameObject dialog, float delay)
    {
        yield return new WaitForSeconds(delay);
        PresentDialog(dialog);
    }

    public IEnumerator CloseDialogWithDelay(GameObject dialog, float delay)
    {
        yield return new WaitForSeconds(delay);
        CloseDialog(dialog);
    }

    public enum DialogType
    {
        LevelCleared,
        LevelFailed,
        LevelWithBossesFailed,
        GamePaused,
        CountDown,
        Inventory,
        BoostLevelUp,
        Shop,
        PurchaseResult,
        BoostOpened,
        ElixirFound,
        Alert,
        Quit
    }

	/// <summary>
	/// Unity runs the coroutine synchronously up to its first yield, so for a cached type the
	/// handler is called before this returns; otherwise it is called after the bundle load
	/// completes.
	/// </summary>
	public static void CreateDialog(DialogType dtype, Action<GameObject> dialogCreatedHandler)
	{
		instance.StartCoroutine(instance.CreateDialogCRT(dtype, dialogCreatedHandler));
	}

    /// <summary>
    /// Every DialogType value has a prefab name here; a value outside the enum gets null.
    /// </summary>
    private string GetAssetNameInBundle(DialogType dtype)
    {
        string assetName = null;
        // define asset path
        if (dtype == DialogType.LevelCleared)
        {
            assetName = "Dialog_LevelCleared";
        }
        else if (dtype == DialogType.LevelFailed)
        {
            assetName = "Dialog_LevelFailed";
        }
        else if (dtype == DialogType.GamePaused)
        {
            assetName = "Dialog_PausedGame";
        }
        else if (dtype == DialogType.CountDown)
        {
            assetName = "Dialog_CountDown";
        }
        else if (dtype == DialogType.Inventory)
        {
            assetName = "Dialog_Inventory";
        }
        else if (dtype == DialogType.BoostLevelUp)
        {
            assetName = "Dialog_BoostLevelUp";
        }
        else if (dtype == DialogType.Shop)
        {
            assetName = "Dialog_Shop";
        }
        else if (dtype == DialogType.PurchaseResult)
        {
            assetName = "Dialog_PurchaseResult";
        }
        else if (dtype == DialogType.LevelWithBossesFailed)
        {
            assetName = "Dialog_LevelWithBossesFailed";
        }
        else if (dtype == DialogType.BoostOpened)
        {
            assetName = "Dialog_BoostOpened";
        }
        else if (dtype == DialogType.ElixirFound)
        {
            assetName = "Dialog_ElixirFound";
        }
        else if (dtype == DialogType.Alert)
        {
            assetName = "Dialog_Alert";
        }
        else if (dtype == DialogType.Quit)
        {
            assetName = "Dialog_Quit";
        }
        return assetName;
    }

    private IEnumerator CreateDialogCRT(DialogType dtype, Action<GameObject> handler)
    {
        GameObject dialog = null;

        // A cached instance is handed back without loading, detected through the indexer's
        // KeyNotFoundException; alerts skip the cache and always get a new instance.
        if (dtype != DialogType.Alert)
        {
            try
            {
                dialog = createdDialogs[dtype];
                handler.Invoke(dialog);
                yield break;
            }
            catch (KeyNotFoundException)
            {
                // dialog is not present in create list. creating...
            }
        }

        string assetName = GetAssetNameInBundle(dtype);

        // load asset
        GameObject source = null;
        // The prefab is loaded only from the "prefabs/dialogs" bundle, and only when bundles are
        // in use; otherwise source stays null.
        if (ScenesTransitionScript.use_bundles)
        {
            var dialogRequest = AssetBundleManager.LoadAssetAsync("prefabs/dialogs", assetName, typeof (GameObject));
            yield return dialogRequest;
            source = dialogRequest.GetAsset<GameObject>();
        }

        // Checked again because another creation of the same type may have cached an instance
        // during the load's yield.
        GameObject dialogInstance = null;
        try
        {
            dialogInstance = createdDialogs[dtype];
        }
        catch (KeyNotFoundException)
        {
            // The copy is parented with worldPositionStays false, kept inactive until presented,
            // and stretched to fill this canvas by zeroing its offsets.
            dialogInstance = Instantiate(source, Vector3.zero, Quaternion.identity) as GameObject;

            dialogInstance.transform.SetParent(this.transform, false);
            dialogInstance.SetActive(false);

            var rectTransformInstance = dialogInstance.transform as RectTransform;
            rectTransformInstance.localScale = Vector3.one;
            rectTransformInstance.offsetMin = Vector2.zero;
            rectTransformInstance.offsetMax = Vector2.zero;
            rectTransformInstance.localPosition = Vector3.zero;

            dialogInstance.GetComponent<Dialog_Base>().dialogType = dtype;
            dialogInstance.GetComponent<Dialog_Base>().DialogCreated();
            if (dtype != DialogType.Alert)
            {
                createdDialogs[dtype] = dialogInstance;
            }
        }
        finally
        {
            // Placed in finally so the handler runs whichever branch supplied the instance.
            handler.Invoke(dialogInstance);
        }
    }

    public static void PresentDialog(DialogType dialogType)
    {
        CreateDialog(dialogType, dialog=>PresentDialog(dialog));
    }

    public static void PresentDialog(Dialog_Base dialog, float delay = 0.0f)
    {
        PresentDialog(dialog.gameObject, delay);
    }

	/// <summary>
	/// A positive delay re-enters this method from a coroutine after that many seconds.
	/// </summary>
	public static void PresentDialog(GameObject dialog, float delay = 0.0f)
	{
	    if (delay > 0.0f)
	    {
            instance.StartCoroutine(instance.PresentDialogWithDelay(dialog, delay));
	        return;
	    }

	    var isAlert = dialog.GetComponent<Dialog_Alert>() != null;

		// Alerts are never recorded as open and leave the main game UI as it is.
		if(!isAlert)
		{
		    // Only one dialog per type is recorded; presenting a recorded type just reactivates it
		    // and skips the counter, dimming and ordering below.
		    if (instance.openedDialogs.Exists(x => x.dialogType == dialog.GetComponent<Dialog_Base>().dialogType))
		    {
                dialog.SetActive(true);
		        return; // dont present again
		    }
            instance.openedDialogs.Add(dialog.GetComponent<Dialog_Base>());
            if (instance.MainGameUI != null)
            {
                instance.MainGameUI.SetActive(false);
            }
		}
        
        var dialogBase = dialog.GetComponent<Dialog_Base>();
        var dimmImage = dialog.GetComponent<Image>();
        // Dims the backdrop with black at alpha 127 of 255, about half opacity.
        dimmImage.color = new Color32(0, 0, 0, 127);
        dialogBase.DialogWillPresent();

	    instance.AdjustTopPanelVisibility(dialog);
		instance.totalOpenedWindows += 1;

        // The last sibling renders above earlier dialogs; zeroed offsets stretch it over the
        // canvas again.
        dialog.transform.SetAsLastSibling();
	    (dialog.transform as RectTransform).offsetMin = Vector2.zero;
	    (dialog.transform as RectTransform).offsetMax = Vector2.zero;
        dialog.SetActive(true);

		// Moved last after the dialog so the top panel stays drawn above every dialog.
		instance.topPanel.transform.SetAsLastSibling();
	}

    /// <summary>
    /// Changes the panel only when its state differs from what the dialog asks: hidesTopPanel true
    /// hides it, false shows it.
    /// </summary>
    private void AdjustTopPanelVisibility(GameObject dialog)
    {
        var dialogBase = dialog.GetComponent<Dialog_Base>();
        if (dialogBase.hidesTopPanel && topPanel.activeSelf)
        {
            topPanel.SetActive(false);
        }
        else if(!dialogBase.hidesTopPanel && !topPanel.activeSelf)
        {
            topPanel.SetActive(true);
        }
    }

    public static void CloseDialog(GameObject dialog, float delay)
    {
        if (delay > 0)
        {
            instance.StartCoroutine(instance.CloseDialogWithDelay(dialog, delay));
            return;
        }
        CloseDialog(dialog);
    }

	public static void CloseDialog(GameObject dialog)
	{
		// Mirrors the increment in PresentDialog.
		instance.totalOpenedWindows -= 1;

	    instance.openedDialogs.Remove(dialog.GetComponent<Dialog_Base>());
        // With no recorded dialog left, the top panel is hidden and the main game UI shown.
        // Otherwise the most recently presented remaining dialog decides: after presenting Shop
        // then Inventory and closing Inventory, Shop's hidesTopPanel sets the panel.
        if (instance.openedDialogs.Count == 0)
        {
            if (instance.topPanel.activeSelf)
                instance.topPanel.SetActive(false);
            if (instance.MainGameUI != null)
                instance.MainGameUI.SetActive(true);
        }
        else
        {
            instance.AdjustTopPanelVisibility(instance.openedDialogs[instance.openedDialogs.Count - 1].gameObject);
        }

        // Alerts are destroyed directly; other dialogs also leave the cache, so the next
        // CreateDialog of that type loads and instantiates anew.
        if(dialog.GetComponent<Dialog_Alert>() != null)
		    DestroyObject(dialog);
	    else
	    {
	        var dialogBase = dialog.GetComponent<Dialog_Base>();
            instance.createdDialogs.Remove(dialogBase.dialogType);
            dialog.SetActive(false);
	        // DialogClosed runs after deactivation and before destruction.
	        dialogBase.DialogClosed();
	        DestroyObject(dialog);
            Resources.UnloadUnusedAssets();
	    }
	}

    /// <summary>
    /// Returns null when no dialog of that type is recorded; alerts are never recorded, so they are
    /// never found here.
    /// </summary>
    public static Dialog_Base GetOpenedDialog(DialogType dt)
    {
        return instance.openedDialogs.Find(x => x.dialogType == dt);
    }

    #region alert

    /// <summary>
    /// The alert is filled in while inactive and presented at once; hidesTopPanel is forced true,
    /// so the top panel is hidden while it shows.
    /// </summary>
    public static void Alert(string title, string message, string buttonText, Dialog_Alert.CloseHandler handler, Dialog_Alert.ActionButtonType btype = Dialog_Alert.ActionButtonType.Simple, Sprite icon = null)
	{
        CreateDialog(DialogType.Alert, dialog =>
        {
            var dialogAlert = dialog.GetComponent<Dialog_Alert>();
            dialogAlert.title.text = title;
            dialogAlert.message.text = message;
            dialogAlert.alertCloseHandler = handler;
            dialogAlert.actionButtonText = buttonText;
            dialogAlert.icon = icon;
            dialogAlert.hidesTopPanel = true;
            dialog.SetActive(false);
            PresentDialog(dialog);
        });
	}

    /// <summary>
    /// Unlike Alert, this clears the close handler, icon and close-button flag and leaves the alert
    /// inactive for the caller to present.
    /// </summary>
    public static void CreateAlert(string title, string message, string buttonText, Action<GameObject> dialogCreatedHandler)
    {
        CreateDialog(DialogType.Alert, dialog =>
        {
            var dialogAlert = dialog.GetComponent<Dialog_Alert>();
            dialog.SetActive(true);
            dialogAlert.title.text = title;
            dialogAlert.message.text = message;
            dialogAlert.actionButtonText = buttonText;
            dialogAlert.hidesTopPanel = true;
            dialogAlert.alertCloseHandler = null;
            dialogAlert.icon = null;
            dialogAlert.hideCloseButton = false;
            dialog.SetActive(false);
            dialogCreatedHandler(dialog);
        });
    }

    #endregion


    /// <summary>
    /// Instance methods that present the shop or inventory through the static path.
    /// </summary>
    public void OpenShop()
	{
        PresentDialog(DialogType.Shop);
	}

    public void OpenInventory()
    {
        PresentDialog(DialogType.Inventory);
    }
}
