using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;

using dialogs;

namespace dialogs
{
/// <summary>
/// Asks whether to drink a found elixir; the choice is read from shouldDrinkElixirResult after
/// closing.
/// </summary>
public class Dialog_ElixirFound : Dialog_Base
{
	private GameObject idleAnimationRef 			= null;
	private GameObject drinkAnimationRef 			= null;
	private Button	drinkButton						= null;
    private Button cancelButton 					= null;
	
	// Retrieved on close to know if the player dried to drink the elixir.
	[HideInInspector]
	public bool shouldDrinkElixirResult				{ get ; private set; }

	
	// Use this for initialization
	private void Awake()
	{
		this.idleAnimationRef = this.transform.Find( "Window/Idle Animation" ).gameObject;
		this.drinkAnimationRef = this.transform.Find( "Window/Drink Animation" ).gameObject;
		this.drinkButton = this.transform.Find( "Window/Drink Button" ).GetComponent< Button > ();
        this.cancelButton = this.transform.Find("Window/Cancel Button").GetComponent<Button>();
		
		this.idleAnimationRef.SetActive(true);
		// The drink animation is activated before the lines below fetch its PNGAnimator and
		// subscribe to it, then hidden again.
		this.drinkAnimationRef.SetActive( true );
		
		this.idleAnimationRef.GetComponent< PNGAnimator >().Play();

        // Register to cancel button to close the dialog.
        this.cancelButton.onClick.AddListener(() =>
        {
        	this.shouldDrinkElixirResult = false;
            DialogManager.CloseDialog(this.gameObject);
        });

        // Finishing the drink animation is what records the choice to drink and closes the dialog.
        this.drinkAnimationRef.GetComponent< PNGAnimator >().evPNGAnimatorStopped += (PNGAnimator obj) =>
        {
        	this.shouldDrinkElixirResult = true;
        	DialogManager.CloseDialog(this.gameObject);
        };
		
		// While the dialog is displaying the drink elixir animation is hide.
        this.drinkAnimationRef.SetActive(false);

        // Register drink button with animation show and player interaction.
		this.drinkButton.onClick.AddListener (() => 
		{
			this.idleAnimationRef.SetActive(false);
			
			// Activated before Play, since the animation object is inactive until this click.
			this.drinkAnimationRef.SetActive( true );
			this.drinkAnimationRef.GetComponent< PNGAnimator >().Play();
		});
	}
	
    public override void DialogWillPresent()
    {
        base.DialogWillPresent();
	}
}
}
