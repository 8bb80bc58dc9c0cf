using UnityEngine;

namespace GameUI {
	/// <summary>
	/// The screen waves shown while the monster is large and catching up.
	/// </summary>
	public class MonsterAppearanceWavesScript : MonoBehaviour {

		public GameObject waves;

		public void ShowWaves () {
			waves.SetActive(true);
		}

		public void HideWaves () {
			waves.SetActive(false);
		}
	}
}
