/*
 * An obstacle of bamboo that only a break-through hit clears. Awake spawns the debris and dust
 * effects as children; the hit disables the collider, removes the bamboo, plays both effects,
 * shakes the main camera and destroys the whole object once the debris effect's duration has
 * passed.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class BambooObstacle : Obstacle {
	public GameObject explosurePartsPrefab;
	public GameObject explosureDustPrefab;

	public GameObject bamboo;

	private ParticleSystem explosureDust;
	private ParticleSystem explosureParts;

	public void Awake() {
		GameObject go = null;

		go = Instantiate(explosurePartsPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		
		explosureParts = go.GetComponent<ParticleSystem>();
		
		go = Instantiate(explosureDustPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		
		explosureDust = go.GetComponent<ParticleSystem>();
	}

	public override DestructionMethod GetDestructionMethod () {
		return DestructionMethod.BreakThrough;
	}

	public override bool DealWithFireballHit (Fireball fb) {
		// Fireball hits are reported as handled but change nothing.
		return true;
	}

	public override bool DealWithBreakThroughHit () {
		// Turning the collider off first means no further contacts reach the obstacle while its
		// effects play.
		GetComponent<Collider>().enabled = false;
		
		Object.DestroyObject (bamboo);
		explosureParts.Play ();
		explosureDust.Play ();
		Camera.main.SendMessage ("Shake");

		StartCoroutine ("DestoryAfterExplosure");

		return true;
	}
	
	IEnumerator DestoryAfterExplosure() {
		yield return new WaitForSeconds (explosureParts.duration);

		Object.DestroyObject (this.gameObject);
	}
}
