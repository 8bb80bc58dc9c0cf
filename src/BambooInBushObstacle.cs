/*
 * An obstacle of bamboo hidden in a bush: a fireball burns the bush first, and only then can a
 * break-through hit smash the bamboo. Awake spawns the debris, dust and fire effects as children
 * at the obstacle's origin; the reported destruction method switches from Shoot to BreakThrough
 * once the bush is gone, and a break-through plays the explosion, shakes the main camera and
 * destroys the whole object after the debris effect's duration.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class BambooInBushObstacle : Obstacle {
	public GameObject explosurePartsPrefab;
	public GameObject explosureDustPrefab;

	public GameObject bushFirePrefab;

	public GameObject bush;
	public GameObject bamboo;

	private bool bushDestroyed = false;

	private ParticleSystem explosureDust;
	private ParticleSystem explosureParts;

	private GameObject bushFire;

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

		bushFire = Instantiate(bushFirePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		bushFire.transform.parent = transform;
		bushFire.transform.localPosition = Vector3.zero;
	}

	public override DestructionMethod GetDestructionMethod () {
		if (bushDestroyed == true)
			return DestructionMethod.BreakThrough;
		else
			return DestructionMethod.Shoot;
	}

	public override bool DealWithFireballHit (Fireball fb)
	{
		if (bushDestroyed == false) {
			bushDestroyed = true;

			Destroy (bush);

			foreach (ParticleSystem s in bushFire.GetComponentsInChildren<ParticleSystem>())
				s.Play ();

		}

		// Returns true on every fireball hit, including ones after the bush is gone.
		return true;
	}

	public override bool DealWithBreakThroughHit () {
		if (bushDestroyed == false)
			return false;
	
		Object.DestroyObject (bamboo);
		explosureParts.Play ();
		explosureDust.Play ();
		Camera.main.SendMessage ("Shake");
		
		// Started by name, so the string must match the coroutine's method name exactly.
		StartCoroutine ("DestoryAfterExplosure");
		
		return true;
	}

	IEnumerator DestoryAfterExplosure()
	{
		yield return new WaitForSeconds (explosureParts.duration);
		
		Object.DestroyObject (this.gameObject);
	}
}
