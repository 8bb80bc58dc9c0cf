using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


using dialogs;

namespace dialogs
{
// This class drives the count down dialog.
public class Dialog_CountDown : Dialog_Base
{
	/// <summary>
	/// Value restored on every enable, so re-showing the dialog restarts the count from the value
	/// last assigned.
	/// </summary>
	uint secondsInitialValue 		= 0;
	uint _seconds  					= 0;

	// The dialog have to be hide itself and this custom event (notice to parent that have created it) should hapen.
	public event System.Action<GameObject> evCountDownDialog_CounterFired;
	
	public uint seconds
	{
		get { return _seconds; }
		// Assigning also sets the restart value used by OnEnable.
		set { _seconds = value; secondsInitialValue = _seconds; }
	}
	
	public void OnEnable()
	{
		// Initialize the count down.
		_seconds = secondsInitialValue;
		this.UpdateCounterLabel();
		
		// Started by name so OnDisable can stop it by the same name.
		StartCoroutine("CountDown");
	}

	// Instead of the pragma OnDisable being a implementation of unity this could be a startup point too in case the GameObject is
	// startup as disable.
	public void OnDisable()
	{
		StopCoroutine("CountDown");
	}
	
	IEnumerator CountDown() 
	{
		// With zero seconds the loop is skipped and the event fires on the first run of the
		// coroutine.
		while(_seconds > 0)
		{
			// Uses real time, so the count keeps going while Time.timeScale is zero.
			float pauseEndTime = Time.realtimeSinceStartup + 1f;
		    	
		    while (Time.realtimeSinceStartup < pauseEndTime) {
				yield return 0;
			}

			// Count down.
			_seconds -= 1;
			
			// Update the countdown labels.
			UpdateCounterLabel();
		}

		// The count down has come to the end. Notice to owner to hide the dialog.
		StopCoroutine("CountDown");
		
		// Notice to the parent only when at least somebody listen.
		if(evCountDownDialog_CounterFired != null) 
			evCountDownDialog_CounterFired(this.gameObject);		
	}
	
	// Update counter label with the new value.
	private void UpdateCounterLabel()
	{
		Text countLabel = this.GetComponentInChildren<Text>();
		countLabel.text = this._seconds.ToString();
	}		
}
}
