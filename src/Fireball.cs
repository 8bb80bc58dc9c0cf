/*
 * Moves a fireball in one of four directions until it hits a handler or its lifetime runs out. A
 * timed coroutine ends the lifetime: an intact fireball shrinks away, while an exploding one is
 * disposed at once. A hit sets the exploding state, which stops the movement and restarts the
 * timer with a short delay. Disposal always raises evFireballDisposed before the object is
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using System;

public class Fireball : MonoBehaviour {
	public float ttl;
	public float speed;

	private bool exploding = false;
	private bool shrinking = false;
	private bool growing = false;
	private float rotationSpeed = 0.7f;

	[HideInInspector]
	public MovementDirection direction = MovementDirection.Right;

	public Boolean backward;

	public event Action<Fireball> evFireballDisposed;

	public void Start() {
		StartCoroutine("DestoryFireballAfterTTL");
	}

	/// <summary>
	/// The coroutine is started and stopped by its string name, so both StopCoroutine and
	/// StartCoroutine here must use this exact name.
	/// </summary>
	IEnumerator DestoryFireballAfterTTL() {
		yield return new WaitForSeconds (ttl);

		if(!exploding) {
			shrinking = true;
		} else {
			if(evFireballDisposed != null)
				evFireballDisposed (this);
			DestroyImmediate(gameObject);
		}
	}

	public void Update() {
		if(growing) {
			transform.localScale += Vector3.Lerp(Vector3.zero, new Vector3(1, 1, 1), Time.deltaTime * 5);

			Vector3 scale = transform.localScale;

			if(scale.x >= 1) {
				growing = false;
			} 
		}

		if(shrinking) {
			// Lerp from zero to one gives deltaTime * 6 on each axis, so a fireball at scale 1
			// shrinks to zero in about a sixth of a second.
			transform.localScale -= Vector3.Lerp(Vector3.zero, 
				new Vector3(1, 1, 1), Time.deltaTime*6);
			if(transform.localScale.x <= 0) {
				shrinking = false;
				if(evFireballDisposed != null)
					evFireballDisposed (this);
				DestroyObject(gameObject);
				return;
			}
		}

		// Once exploding, the fireball stays where it was hit.
		if (!exploding) {
			Vector3 direction = Vector3.zero;

			if(this.direction == MovementDirection.Up)
				direction = new Vector3(0, 0, 1);
			else if(this.direction == MovementDirection.Down)
				direction = new Vector3(0, 0, -1);
			else if(this.direction == MovementDirection.Right)
				direction = new Vector3(1, 0, 0);
			else if(this.direction == MovementDirection.Left)
				direction = new Vector3(-1, 0, 0);

			transform.Translate(speed * direction * Time.deltaTime);
		}
	}

	public void Explode() {
		exploding = true;

		// The running timer is stopped so the 0.1 second delay replaces the remaining lifetime.
		StopCoroutine ("DestoryFireballAfterTTL");
		ttl = 0.1f;
		
		StartCoroutine("DestoryFireballAfterTTL");
	}

	public void OnTriggerEnter(Collider other)
	{
		if (exploding)
			return;
		
		// A backward fireball reacts only to objects tagged Monster.
		if (backward && other.gameObject.tag != "Monster")
			return;

		bool hit = false;
		// Every IFireballHitHandler on the object is called even after one returns true; any
		// single true counts as a hit.
		foreach (Component component in other.gameObject.GetComponents(typeof(IFireballHitHandler))) {
			IFireballHitHandler handler = (IFireballHitHandler)component;
			if(handler.DealWithFireballHit(this))
				hit = true;
		}

		if (hit) {
			// Disabling the collider stops this fireball from triggering on anything else while it
			// explodes.
			GetComponent<Collider> ().enabled = false;
			Explode();
		}
	}
}
