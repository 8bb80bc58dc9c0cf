/*
 * Shows how many monsters were killed out of the total, as a fill image and as a "killed/total"
 * label, and raises a restart event. Each property setter refreshes both displays at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dialogs {
	public class Dialog_LevelWithBossesFailed : Dialog_Base {
		public UnityEngine.UI.Text            killedMostersCounterLabelRef;
		public UnityEngine.UI.Image           killedMostersFillerImageRef;

		private int                           _totalMonsters;
		private int                           _killedMosters;

		public int totalMonsters {
			get {
				return this._totalMonsters;
			}
			set {
				this._totalMonsters = value;
				this.UpdateKilledMostersProgress();
			}
		}

		public int killedMonsters {
			get {
				return this._killedMosters;
			}
			set {
				this._killedMosters = value;
				this.UpdateKilledMostersProgress();
			}
		}

		private void UpdateKilledMostersProgress ()
		{
			var progress = 0f;
			// Progress stays 0 unless both counts are positive, which avoids dividing by zero. For
			// example, 3 of 12 gives a fill of 0.25 and the label "3/12".
			if (this.killedMonsters > 0 && this.totalMonsters > 0) {
				progress = (float)(this.killedMonsters) / (float)(this.totalMonsters);
			}
			this.killedMostersFillerImageRef.fillAmount = progress;
			this.killedMostersCounterLabelRef.text = this.killedMonsters + "/" + this.totalMonsters;
		}

		public event System.Action<GameObject> evLevelWithBossesFailedDialog_RestartLevel;

		public void OnRestartLevelButton ()
		{
			if (this.evLevelWithBossesFailedDialog_RestartLevel != null) {
				this.evLevelWithBossesFailedDialog_RestartLevel(this.gameObject);
			}
		}
	}
}
