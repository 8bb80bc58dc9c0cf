/*
 * An obstacle that is a bush until a fireball burns it, then an arch. Awake parents the fire
 * effect and leaves only the bush collider on; the first fireball hit swaps colliders, destroys
 * the bush and plays the fire.
 */
using UnityEngine;

public class ArcInBush : Obstacle {
	private bool bushDestroyed = false;

	public GameObject bush;
	public GameObject bushFirePrefab;

	public BoxCollider bushCollider;
	public BoxCollider archCollider;

	private GameObject bushFire;

	public void Awake() {
		bushFire = Instantiate(bushFirePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		bushFire.transform.parent = transform;
		bushFire.transform.localPosition = Vector3.zero;

		bushCollider.enabled = true;
		archCollider.enabled = false;
	}
	
	public override bool DealWithBreakThroughHit ()
	{
		return false;
	}


	public override bool DealWithFireballHit (Fireball fb)
	{
		if (bushDestroyed == false) {
			bushDestroyed = true;

			bushCollider.enabled = false;
			archCollider.enabled = true;

			Object.DestroyObject (bush);

			foreach (ParticleSystem s in bushFire.GetComponentsInChildren<ParticleSystem>())
				s.Play ();

			return true;
		}
		// Later fireball hits report false, since the bush is already gone.
		return false;
	}

	public override DestructionMethod GetDestructionMethod () {
		if (bushDestroyed == true)
			return DestructionMethod.SlideUnder;
		else
			return DestructionMethod.Shoot;
	}
}
