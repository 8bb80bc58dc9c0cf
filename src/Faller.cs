/*
 * Moves the object from the point where Fall was called along a horizontal velocity plus gravity,
 * and stops it after it has dropped the set height, raising evFallerStopped.
 */
using UnityEngine;
using System;

public class Faller : MonoBehaviour {

	public Vector3 speed;
	public float height;

	private bool falling;
	private float startTime;
	private Vector3 startPosition;

	public event Action<Faller> evFallerStopped;

	public bool IsFalling() {
		return falling;
	}

	public void Fall() {
		falling = true;
		startTime = Time.time;
		startPosition = transform.localPosition;
	}

	void FixedUpdate() {
		if(!falling)
			return;

		float x = speed.x * (Time.time - startTime);
		float z = speed.z * (Time.time - startTime);
		// Free fall is -g t² / 2 with g = 9.8, so after 1 second y is -4.9.
		float y = -9.8f*(Time.time - startTime)*(Time.time - startTime)*0.5f;

		transform.localPosition = startPosition + new Vector3(x, y, z);

		// With height 4.9, the fall ends after about 1 second; the object stays at its last
		// computed position.
		if(-y >= height) {
			falling = false;
			if(evFallerStopped != null)
				evFallerStopped(this);
		}
	}
}
