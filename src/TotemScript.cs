using UnityEngine;

/// <summary>
/// A savepoint totem. Its fire object stays off until the totem is lit.
/// </summary>
public class TotemScript : MapObject {

	public GameObject fire;

	public void FireUp () {
		fire.SetActive(true);
		foreach (ParticleSystem ps in fire.GetComponentsInChildren<ParticleSystem>()) {
			ps.Play();
		}
	}
}
