/*
 * Replaces an object with explosions. It hides all child renderers and spawns each prefab at its
 * point. Spawns that have a particle system are played and destroyed after its duration. The main
 * camera is then sent "Shake", and the object destroys itself once the longest effect ends.
 */
using UnityEngine;

public class Explosure : MonoBehaviour {

    [System.Serializable]
	public struct ExplosurePoint
	{
		public GameObject explosurePrefab;
		public Transform explosurePoint;
	}
	public ExplosurePoint[] explosions;

	public void Explode()
	{
	    var renderers = GetComponentsInChildren<Renderer>();
	    foreach (var r in renderers)
	    {
	        r.enabled = false;
	    }

        var maxDuration = 0.0f; 

		foreach(var ep in explosions)
		{
		    var instantiatedPrefab = Instantiate(ep.explosurePrefab, ep.explosurePoint.position, ep.explosurePrefab.transform.rotation) as GameObject;
		    var particleEffect = instantiatedPrefab.GetComponent<ParticleSystem>();
		    if (particleEffect == null)
		        continue;
		    // With durations of 1.5 and 3 s the object goes after 3 s; with no particle systems it
		    // goes at once.
		    maxDuration = particleEffect.duration > maxDuration ? particleEffect.duration : maxDuration;
            particleEffect.Play();
            Destroy(particleEffect.gameObject, particleEffect.duration);
		}
        Camera.main.SendMessage("Shake");
        // diaster movie! :)
        Destroy(gameObject, maxDuration);
	}
}
