/*
 * Shows the level-failed dialog: a progress bar with a button for each totem, help hints that
 * depend on PlayerPrefs, and an optional elixir toggle. Callers create the dialog, add totems with
 * AddTotem, and then present it; DialogWillPresent sorts the totems and builds their buttons.
 * UpdateTotemState rebuilds the button of one totem. DialogClosed records the elixir choice,
 * destroys the buttons, empties the totem list and removes the listeners that code added to
 * totemSelectedEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace dialogs {
	public class Dialog_LevelFailed : Dialog_Base {
		/// <summary>
		/// The event passes the totem's map point, whether the totem is purchased, the button's
		/// RectTransform and the dialog. It is Serializable so that it can be set up in the
		/// Inspector.
		/// </summary>
		[System.Serializable]
		public class TotemSelectedEvent : UnityEngine.Events.UnityEvent<MapPoint,bool,RectTransform,Dialog_LevelFailed> { }
		public TotemSelectedEvent totemSelectedEvent;

		/// <summary>
		/// progressBarPosition is a fraction of the bar width; CreateTotemInstance maps 0..1 to an
		/// x offset from -825 to 825.
		/// </summary>
		private class Totem {
			public float progressBarPosition;
			public MapPoint mapPosition;
			public TotemState totemState;
		}

		private List<Totem>                      totems;
		/// <summary>
		/// Maps each totem's map point to its button. A second totem at the same point replaces the
		/// first entry.
		/// </summary>
		private Dictionary<MapPoint,GameObject>  objects;

		public UnityEngine.UI.Button        purchasedTotemSmallButtonPrefab;
		public UnityEngine.UI.Button        purchasedTotemLargeButtonPrefab;
		public UnityEngine.UI.Button        activeTotemSmallButtonPrefab;
		public UnityEngine.UI.Button        activeTotemLargeButtonPrefab;
		public UnityEngine.UI.Button        disabledTotemSmallButtonPrefab;

		public Transform                    elixirPanelRef;
		public UnityEngine.UI.Toggle        elixirToggleRef;
		[HideInInspector] public bool       showElixirPanel;
		/// <summary>
		/// Set only in DialogClosed, and only when the elixir panel was shown.
		/// </summary>
		[HideInInspector] public bool       useElixir { get; private set; }

		public UnityEngine.UI.Text          helpingTextRef;
		public RectTransform                helpingImageRef;

		public enum HelpPhase {
			None,
			PhaseOne,
			PhaseTwo
		}
		private HelpPhase                   help;
		/// <summary>
		/// These hold the active and purchased totems with the highest bar position;
		/// CreateTotemInstance gives them the large prefab.
		/// </summary>
		private Totem                       lastActiveTotem;
		private Totem                       lastPurchasedTotem;

		public UnityEngine.UI.Image         progressFillerImageRef;

		public void SetProgress (float progress)
		{
			this.progressFillerImageRef.fillAmount = progress;
		}

		/// <summary>
		/// Only records the totem; its button is created in DialogWillPresent. The list exists only
		/// after DialogCreated has run.
		/// </summary>
		public void AddTotem (float position, MapPoint point, TotemState state)
		{
			this.totems.Add(new Totem {
					progressBarPosition = position,
					mapPosition = point,
					totemState = state
				});
		}

		public override void DialogCreated ()
		{
			base.DialogCreated();

			this.elixirPanelRef.gameObject.SetActive(false);
			
			// The collections are created only once, so a reused dialog keeps the same instances,
			// which DialogClosed empties.
			if (this.totems == null) {
				this.totems = new List<Totem>();
			}
			
			if (this.objects == null) {
				this.objects = new Dictionary<MapPoint, GameObject>();
			}

			this.help = HelpPhase.None;
			// Phase one lasts until a totem click stores help_phase_one_passed. After that, phase
			// two applies while its counter is below 3; GetInt returns 0 for a missing key.
			if (!PlayerPrefs.HasKey ("help_phase_one_passed")) {
				this.help = HelpPhase.PhaseOne;
			} else if (PlayerPrefs.GetInt ("help_phase_two_count") < 3) {
				this.help = HelpPhase.PhaseTwo;
			}
		}

		public override void DialogWillPresent ()
		{
			base.DialogWillPresent();

			int purchasedCount = 0, activeCount = 0;
			// Sorting by bar position puts the rightmost totem last, so the scan below leaves
			// lastPurchasedTotem and lastActiveTotem on the rightmost totem of each state.
			this.totems.Sort((Totem x, Totem y) => {
					if (x.progressBarPosition > y.progressBarPosition) {
						return 1;
					} else if (x.progressBarPosition < y.progressBarPosition) {
						return -1;
					}
					return 0;
				});

			foreach (var t in this.totems) {
				if (t.totemState == TotemState.Purchased) {
					this.lastPurchasedTotem = t;
					++purchasedCount;
				} else if (t.totemState == TotemState.Active) {
					this.lastActiveTotem = t;
					++activeCount;
				}
			}

			// The buttons must be built after the scan, because the prefab size depends on the
			// last totems found.
			foreach (var t in this.totems) {
				this.CreateTotemInstance(t);
			}

			// Phase one needs an active totem to point at; phase two is skipped unless more than one
			// purchased totem exists.
			if (this.help == HelpPhase.PhaseOne && this.lastActiveTotem == null) {
				this.help = HelpPhase.None;
			} else if (this.help == HelpPhase.PhaseTwo && purchasedCount <= 1) {
				this.help = HelpPhase.None;
			}
	
			// The hint arrow is moved to the x position of the last active totem, and every other
			// button is disabled so that only that totem can be clicked.
			if (this.help == HelpPhase.PhaseOne) {
				this.helpingTextRef.gameObject.SetActive (true);
				this.helpingTextRef.text = Localizer.LocalizedText ("dlg_level_failed_hint_phase_1");
				this.helpingImageRef.gameObject.SetActive (true);
				var lastActiveRect = this.objects[this.lastActiveTotem.mapPosition].transform as RectTransform;
				var hiPos = this.helpingImageRef.position;
				hiPos.x = lastActiveRect.position.x;
				this.helpingImageRef.position = hiPos;

				this.showElixirPanel = false;
				foreach (var t in this.totems) {
					if (this.lastActiveTotem.mapPosition == t.mapPosition) {
						continue;
					} else {
						this.objects[t.mapPosition].GetComponent<UnityEngine.UI.Button>().interactable = false;
					}
				}
			} else if (this.help == HelpPhase.PhaseTwo && !this.showElixirPanel) {
				this.helpingTextRef.gameObject.SetActive (true);
				this.helpingTextRef.text = Localizer.LocalizedText ("dlg_level_failed_hint_phase_2");
				this.helpingImageRef.gameObject.SetActive (true);
				var lastPurchasedRect = this.objects[this.lastPurchasedTotem.mapPosition].transform as RectTransform;
				var hiPos = this.helpingImageRef.position;
				hiPos.x = lastPurchasedRect.position.x;
				this.helpingImageRef.position = hiPos;

				PlayerPrefs.SetInt ("help_phase_two_count", PlayerPrefs.GetInt ("help_phase_two_count") + 1);
				PlayerPrefs.Save ();
			} else {
				this.helpingImageRef.gameObject.SetActive (false);
				this.helpingTextRef.gameObject.SetActive (false);
			}

			if (this.showElixirPanel) {
				this.elixirPanelRef.gameObject.SetActive (true);
				// Only the first showing turns the toggle on; the stored value is 0, but only the
				// key's presence is checked.
				if (!PlayerPrefs.HasKey ("elixir_toggled_by_default")) {
					this.elixirToggleRef.isOn = true;
					PlayerPrefs.SetInt ("elixir_toggled_by_default", 0);
					PlayerPrefs.Save ();
				} else {
					this.elixirToggleRef.isOn = false;
				}
			} else {
				this.elixirPanelRef.gameObject.SetActive (false);
				this.elixirToggleRef.isOn = false;
			}
		}

		private void CreateTotemInstance (Totem t)
		{
			GameObject totemPrefab = null;
			bool disabled = false;
			if (t.totemState == TotemState.Active) {
				if (this.lastActiveTotem != null && this.lastActiveTotem == t) {
					totemPrefab = this.activeTotemLargeButtonPrefab.gameObject;
				} else {
					totemPrefab = this.activeTotemSmallButtonPrefab.gameObject;
				}
			} else if (t.totemState == TotemState.Purchased) {
				if (this.lastPurchasedTotem != null && this.lastPurchasedTotem == t) {
					totemPrefab = this.purchasedTotemLargeButtonPrefab.gameObject;
				} else {
					totemPrefab = this.purchasedTotemSmallButtonPrefab.gameObject;
				}
			} else {
				// Totems that are neither active nor purchased use the small active prefab and get
				// a button that can't be clicked.
				totemPrefab = this.activeTotemSmallButtonPrefab.gameObject;
				disabled = true;
			}

			GameObject totemObject = Instantiate(totemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			this.objects[t.mapPosition] = totemObject;

			RectTransform rt = totemObject.GetComponent<RectTransform> ();
			// The button is parented next to the filler image with centred anchors, so x is
			// measured from the bar centre. For example, a position of 0.2 gives 0.2 × 1650 − 825
			// = −495.
			rt.SetParent (this.progressFillerImageRef.transform.parent);
			rt.localScale = Vector3.one;
			rt.anchorMin = new Vector2 (0.5f, 0.5f);
			rt.anchorMax = new Vector2 (0.5f, 0.5f);
			float minX = 0;
			float maxX = 1650;
			rt.localPosition = new Vector3 (t.progressBarPosition * (maxX - minX) - (maxX - minX) / 2, 10, 0);
		
			UnityEngine.UI.Button button = totemObject.GetComponent<UnityEngine.UI.Button> ();
			if (disabled == true) {
				button.interactable = false;
			} else {
				// The state and map point are captured when the button is built. A change of state
				// therefore needs a rebuilt button, which UpdateTotemState provides.
				bool purchased = (t.totemState == TotemState.Purchased);
				MapPoint mp = t.mapPosition;
				button.onClick.AddListener (() => {
						// Clicking an active (not purchased) totem ends help phase one for all
						// later dialogs.
						if (!purchased && !PlayerPrefs.HasKey ("help_phase_one_passed")) {
							PlayerPrefs.SetInt ("help_phase_one_passed", 1);
							PlayerPrefs.Save ();
						}
						this.totemSelectedEvent.Invoke (mp, purchased, rt, this);
					});
			}
		}

		public void UpdateTotemState(MapPoint totemPosition, TotemState newstate)
		{
			// Updates the first totem at the given map point, and logs an error and returns if
			// there is none.
			Totem totemToUpdate = null;
			foreach (var t in this.totems) {
				if (t.mapPosition == totemPosition) {
					t.totemState = newstate;
					totemToUpdate = t;
					break;
				}
			}
			if (totemToUpdate == null) {
				Debug.LogError ("Totem not found");
				return;
			}

			if (this.objects.ContainsKey(totemToUpdate.mapPosition)) {
				GameObject.DestroyObject(this.objects[totemToUpdate.mapPosition]);
				this.objects.Remove(totemToUpdate.mapPosition);
			}

			// The last totem references are only overwritten here, never cleared first. Only this
			// totem's button is rebuilt; every other button keeps the prefab size it got when it
			// was created.
			foreach (var t in this.totems) {
				if (t.totemState == TotemState.Purchased) {
					this.lastPurchasedTotem = t;					
				} else if (t.totemState == TotemState.Active) {
					this.lastActiveTotem = t;
				}
			}

			CreateTotemInstance (totemToUpdate);
		}

		public override void DialogClosed ()
		{
			// The toggle is read before the base close runs and before anything is destroyed.
			if (this.showElixirPanel) {
				this.useElixir = this.elixirToggleRef.isOn;
			}

			base.DialogClosed ();

			this.totems.Clear ();
			this.lastActiveTotem = null;
			this.lastPurchasedTotem = null;
			foreach (var t in this.objects.Values) {
				GameObject.DestroyObject (t);
			}
			this.objects.Clear ();

			// RemoveAllListeners drops only the listeners added from code, so callers must add
			// them again for the next showing.
			this.totemSelectedEvent.RemoveAllListeners ();
		}
	}
}
