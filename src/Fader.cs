/*
 * Fades the attached Image between two colors over time and raises an event when a fade finishes.
 * Fade runs from unfadedColor to fadedColor, and Unfade runs the reverse way. Both share one state
 * field and one start time, so a new call restarts the animation from its own start color.
 * FixedUpdate advances whichever animation is active and returns the Fader to Idle when it ends.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[RequireComponent (typeof(Image))]
public class Fader : MonoBehaviour {
	public Color unfadedColor;
	public Color fadedColor;
	public float speed;
	private FaderState state = FaderState.Idle;
	private float startTime;
	private Image image;

	private enum FaderState {
		Idle,
		Fading,
		Unfading
	}

	public event Action<Fader> evFaderDidFade;
	public event Action<Fader> evFaderDidUnfade;

	public void Fade() {
		// The Image is fetched here rather than at startup, so FixedUpdate relies on Fade or
		// Unfade having run first; the Idle check guards that.
		image = GetComponent<Image>();

		image.color = unfadedColor;
		state = FaderState.Fading;
		startTime = Time.time;
	}

	public void Unfade() {
		image = GetComponent<Image>();

		image.color = fadedColor;
		state = FaderState.Unfading;
		startTime = Time.time;
	}

	private void FixedUpdate() {
		if(state == FaderState.Idle)
			return;

		if(Time.time < startTime)
			return;

		if(state == FaderState.Fading) {
			// Color.Lerp clamps its factor at 1, so the color settles on fadedColor once (now -
			// start) * speed reaches 1; with speed 2 that happens after 0.5 seconds.
			image.color = Color.Lerp(unfadedColor, fadedColor, (Time.time - startTime) * speed);
			if(image.color == fadedColor) {
				state = FaderState.Idle;
				if(evFaderDidFade != null)
					evFaderDidFade(this);
			}
		} else if(state == FaderState.Unfading) {
			image.color = Color.Lerp(fadedColor, unfadedColor, (Time.time - startTime) * speed);
			// Completion is detected only when the lerped color compares equal to the target,
			// which the clamped factor ensures once the elapsed time is long enough.
			if(image.color == unfadedColor) {
				state = FaderState.Idle;
				if(evFaderDidUnfade != null)
					evFaderDidUnfade(this);	
			}
		}
	}
}
