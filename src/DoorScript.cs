/*
 * A door obstacle that slides along its local Y axis. Open and Close only set state flags; each
 * physics step FixedUpdate moves the door by speed times the fixed timestep until its world Y
 * reaches highY or lowY.
 */
using UnityEngine;

/// <summary>
/// Obstacle with slide animation
/// </summary>
public class DoorScript : Obstacle {

	public bool opened { get; private set; }

	public bool initiallyOpened;

	private bool opening;
	private bool closing;

	public float lowY;
	public float highY = 1.2f;
	public float speed = 0.8f;

	public override DestructionMethod GetDestructionMethod()
	{
		return DestructionMethod.SlideUnder;
	}

	public override bool DealWithBreakThroughHit()
	{
		return false;
	}

	public override bool DealWithFireballHit (Fireball fb)
	{
		return true;
	}

	// Use this for initialization
	public void Start()
	{
		if (initiallyOpened) {
			transform.Translate(0, highY, 0);
			opened = true;
			opening = false;
			closing = false;
		}
	}

	public void Open()
	{
		if (opened || opening)
			return;

		opening = true;
		opened = false;
		closing = false;
	}

	public void Close()
	{
		// A door still opening ignores Close, while Open can interrupt a door that is closing.
		if (!opened || closing)
			return;

		opening = false;
		opened = false;
		closing = true;
	}

	public void FixedUpdate()
	{
		// With speed 0.8 and a 0.02 s step the door moves 0.016 per step, so rising from 0 to 1.2
		// takes 75 steps, or 1.5 s.
		float movement = Time.fixedDeltaTime * speed;

		if (opening) {
			transform.Translate(0, movement, 0);
			Vector3 pos = transform.position;
			if (pos.y >= highY) {
				opened = true;
				opening = false;
				closing = false;
			}
		}
		else if (closing) {
			transform.Translate(0, -movement, 0);
			if (transform.position.y <= lowY) {
				opened = false;
				opening = false;
				closing = false;
			}
		}
	}

}
