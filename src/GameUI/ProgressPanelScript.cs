using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace GameUI {
	/// <summary>
	/// The level progress bar with a totem icon at each totem's place along the course.
	/// </summary>
	public class ProgressPanelScript : MonoBehaviour {

		public class TotemEntry {
			// 0..1 along the bar
			public float position;
			public TotemState state;
			public Image icon;
		}

		public Image fillImage;
		// An Image; instances are laid on the bar's parent, anchored at their place
		public GameObject totemIconPrefab;
		public Sprite inactiveTotemSprite;
		public Sprite activeTotemSprite;
		public Sprite purchasedTotemSprite;

		// While false, a new progress shows at once; while true the fill moves toward it.
		public bool animateProgress;
		// Bar fraction per second
		public float animateProgressSpeed;

		public Dictionary<MapPoint, TotemEntry> totems = new Dictionary<MapPoint, TotemEntry>();

		private float _progress;
		public float progress {
			get {
				return _progress;
			}
			set {
				_progress = value;
				if (!animateProgress) {
					fillImage.fillAmount = value;
				}
			}
		}

		public void Update () {
			if (animateProgress) {
				fillImage.fillAmount = Mathf.MoveTowards(fillImage.fillAmount, _progress, animateProgressSpeed * Time.deltaTime);
			}
		}

		public void AddTotem (float position, MapPoint point, TotemState state) {
			GameObject o = Instantiate(totemIconPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			RectTransform rt = o.GetComponent<RectTransform>();
			rt.SetParent(fillImage.transform.parent, false);
			rt.anchorMin = new Vector2(position, 0.5f);
			rt.anchorMax = new Vector2(position, 0.5f);
			rt.anchoredPosition = Vector2.zero;

			TotemEntry entry = new TotemEntry();
			entry.position = position;
			entry.icon = o.GetComponent<Image>();
			totems[point] = entry;
			UpdateTotemState(point, state);
		}

		public void UpdateTotemState (MapPoint point, TotemState state) {
			TotemEntry entry;
			if (!totems.TryGetValue(point, out entry)) {
				return;
			}
			entry.state = state;
			if (state == TotemState.Purchased) {
				entry.icon.sprite = purchasedTotemSprite;
			} else if (state == TotemState.Active) {
				entry.icon.sprite = activeTotemSprite;
			} else {
				entry.icon.sprite = inactiveTotemSprite;
			}
		}
	}
}
