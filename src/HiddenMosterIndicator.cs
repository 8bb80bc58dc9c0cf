using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI arrow that sits at the screen edge toward a boss while the boss is off screen, and is
/// hidden while it is on screen. It removes itself when the boss is gone.
/// </summary>
public class HiddenMosterIndicator : MonoBehaviour {

	public Camera worldCamera;
	public Camera uiCamera;
	public MonsterBoss monster;
	public Player player;

	// Viewport distance kept from the screen edge
	public float margin = 0.05f;

	public void Update () {
		if (monster == null) {
			Destroy(gameObject);
			return;
		}
		Vector3 mp = worldCamera.WorldToViewportPoint(monster.transform.position);
		bool hidden = mp.z < 0 || mp.x < 0 || mp.x > 1 || mp.y < 0 || mp.y > 1;
		GetComponent<Image>().enabled = hidden;
		if (!hidden) {
			return;
		}
		// The arrow points from the hero toward the boss.
		Vector3 pp = worldCamera.WorldToViewportPoint(player.transform.position);
		float angle = Mathf.Atan2(mp.y - pp.y, mp.x - pp.x) * Mathf.Rad2Deg;
		transform.localRotation = Quaternion.Euler(0, 0, angle);

		// Placed on the canvas plane, at the boss's viewport point pulled inside the edges.
		float depth = uiCamera.WorldToViewportPoint(transform.parent.position).z;
		Vector3 edge = new Vector3(Mathf.Clamp(mp.x, margin, 1 - margin), Mathf.Clamp(mp.y, margin, 1 - margin), depth);
		transform.position = uiCamera.ViewportToWorldPoint(edge);
	}
}
