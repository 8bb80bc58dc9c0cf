using UnityEngine;

public class Mover : MonoBehaviour {
	
	// How fast the object will move
	public float speed;
	
	// Position it will move from
	public Vector3 from;
	
	// Position it will move to
	public Vector3 to;
	
	// Whether it's moving right now or not
	private bool moving;
	
	// Time in which the movement has been started
	private float movementStart;
	
	// If true, from and to will be treated as world space coordinates.
	// If false, they'll be treated as coordinates relative to the parent this object is in.
	public bool worldSpace;
	
	public event System.Action<Mover> evMoverStopped;
	
	public bool IsMoving() {
		return moving;
	}
	
	private void Awake() {
		// The component stays disabled so FixedUpdate does not run until Move is called.
		enabled = false; // Disable movement by default
	}
	
	public void Move() {
		moving = true;
		enabled = true;
		movementStart = Time.time;
		if (worldSpace) transform.position = from;
		else transform.localPosition = from;
	}
		
	private void FixedUpdate() {
		if (!moving) {
			enabled = false;
			return;
		}
		if (worldSpace) {
			// Interpolation is t = elapsed x speed, clamped at 1; with speed 0.5 the move takes 2
			// seconds.
			transform.position = Vector3.Lerp(from, to, (Time.time - movementStart) * speed);
			// The 0.01 tolerance ends the move and fires the event once.
			if ( Vector3.Distance(to, transform.position) <= 0.01f ) {
				moving = false;
				if (evMoverStopped != null) evMoverStopped(this);
			}
		}
		else {
			transform.localPosition = Vector3.Lerp(from, to, (Time.time - movementStart) * speed);
			if ( Vector3.Distance(to, transform.localPosition) <= 0.01f ) {
				moving = false;
				if (evMoverStopped != null) evMoverStopped(this);
			}
		}
	}
}
