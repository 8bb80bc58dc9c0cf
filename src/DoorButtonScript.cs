/*
 * Acts once when an object tagged "Player" enters this trigger and a door is set: it disables its
 * own collider, plays the push sound if set, makes the first DoorScript under the door open or
 * close as the action says, and resets the button's local position to zero.
 */
using UnityEngine;

/// <summary>
/// Door button activation callback
/// </summary>
public class DoorButtonScript : MonoBehaviour {

	public GameObject door;
    public GameObject button;
	public AudioClip buttonPushSound;

	public DoorButtonScript.Action action;

	public enum Action
	{
		Open,
		Close
	}

	public void OnTriggerEnter(Collider other)
	{
	    if (other.gameObject.tag == "Player")
	    {
	        if (door != null)
	        {
	            GetComponent<Collider>().enabled = false;
	            if (buttonPushSound != null)
	                AudioSource.PlayClipAtPoint(buttonPushSound, transform.position);

	            if (action == Action.Close)
	                door.GetComponentInChildren<DoorScript>().Close();
	            else
	                door.GetComponentInChildren<DoorScript>().Open();

	            button.transform.localPosition = Vector3.zero;
	        }
	    }
	}
}
