using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;
using ru.cyrifen.unity.notifications;

/// <summary>
/// The game's saved state, all of it in PlayerPrefs: the progress and each level's preferences
/// (base64 BinaryFormatter strings, like the inventory), elixirs, tuning values and the elixir
/// schedule.
/// </summary>
public class GameSettings {

	public static readonly GameSettings settings = new GameSettings();

	private const string progressKey = "game_progress";
	private const string levelPrefsKeyPrefix = "level_prefs_";
	private const string elixirTimeKey = "elixir_time";
	// Days after the map visit when an unused elixir is recalled.
	private static readonly int[] unusedElixirReminderDays = { 1, 3, 7 };

	// The one Progress handed out, and the saved string it stands for. When the saved string
	// changes under it (other prefs loaded), it is read again.
	private Progress progress;
	private string progressString;

	private GameSettings() {
	}

	/// <summary>
	/// The same Progress object each call, so changes made on it hold until SaveGameProgress
	/// writes them.
	/// </summary>
	public Progress LoadGameProgress() {
		string saved = PlayerPrefs.GetString(progressKey);
		if (progress != null && saved == progressString) {
			return progress;
		}
		if (null != saved && saved != String.Empty) {
			progress = (Progress)Deserialize(saved);
			progressString = saved;
		} else {
			SaveGameProgress(new Progress());
		}
		return progress;
	}

	public void SaveGameProgress(Progress p) {
		progress = p;
		progressString = Serialize(p);
		PlayerPrefs.SetString(progressKey, progressString);
	}

	/// <summary>
	/// A level never saved starts with empty preferences.
	/// </summary>
	public LevelPrefs LoadLevelPreferences(string levelID) {
		string saved = PlayerPrefs.GetString(levelPrefsKeyPrefix + levelID);
		if (null != saved && saved != String.Empty) {
			return (LevelPrefs)Deserialize(saved);
		}
		LevelPrefs prefs = new LevelPrefs();
		prefs.blockedTutorialEvents = new bool[0];
		return prefs;
	}

	public void SaveLevelPreferences(LevelPrefs prefs, string levelID) {
		PlayerPrefs.SetString(levelPrefsKeyPrefix + levelID, Serialize(prefs));
	}

	public int lastOpenedLevel {
		get {
			return Convert.ToInt32(LoadGameProgress().lastOpenedLevel);
		}
	}

	public int elixirs {
		get {
			return PlayerPrefs.GetInt("elixirs");
		}
		set {
			PlayerPrefs.SetInt("elixirs", value);
		}
	}

	public int elixirLevel {
		get {
			return PlayerPrefs.GetInt("elixir_level");
		}
		set {
			PlayerPrefs.SetInt("elixir_level", value);
		}
	}

	// Tuning values: null until set.
	public float? monsterPlayerSpeedCoeff {
		get { return GetOptionalFloat("monster_player_speed_coeff"); }
	}

	public float? speedDamage {
		get { return GetOptionalFloat("speed_damage"); }
	}

	public float? healingSpeed {
		get { return GetOptionalFloat("healing_speed"); }
	}

	public float? playerSpeed {
		get { return GetOptionalFloat("player_speed"); }
		set { SetOptionalFloat("player_speed", value); }
	}

	public float? cameraSize {
		get { return GetOptionalFloat("camera_size"); }
		set { SetOptionalFloat("camera_size", value); }
	}

	/// <summary>
	/// The time an elixir is given; null clears the schedule.
	/// </summary>
	public void ScheduleTimeToGiveElixir(DateTime? time) {
		if (time == null) {
			PlayerPrefs.DeleteKey(elixirTimeKey);
		} else {
			PlayerPrefs.SetString(elixirTimeKey, time.Value.ToBinary().ToString());
		}
	}

	public bool ElixirScheduled() {
		return GetTimeToGiveElixir() != null;
	}

	public bool IsItTimeToGiveElixir() {
		DateTime? time = GetTimeToGiveElixir();
		return time != null && DateTime.Now >= time.Value;
	}

	/// <summary>
	/// One notification at the time the elixir is given.
	/// </summary>
	public void ScheduleFoundElixirNotifications() {
		DateTime? time = GetTimeToGiveElixir();
		if (time == null) {
			return;
		}
		CyrifenLocalNotifications.ScheduleLocalNotification(time.Value,
			Localizer.LocalizedText("notification_elixir_found_title"),
			Localizer.LocalizedText("notification_elixir_found_msg"));
	}

	/// <summary>
	/// Reminders that an elixir waits unused.
	/// </summary>
	public void ScheduleUnusedElixirNotifications() {
		string title = Localizer.LocalizedText("notification_unused_elixir_title");
		string message = Localizer.LocalizedText("notification_unused_elixir_msg");
		DateTime now = DateTime.Now;
		foreach (int days in unusedElixirReminderDays) {
			CyrifenLocalNotifications.ScheduleLocalNotification(now.AddDays(days), title, message);
		}
	}

	private DateTime? GetTimeToGiveElixir() {
		if (!PlayerPrefs.HasKey(elixirTimeKey)) {
			return null;
		}
		return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(elixirTimeKey)));
	}

	private float? GetOptionalFloat(string key) {
		if (!PlayerPrefs.HasKey(key)) {
			return null;
		}
		return PlayerPrefs.GetFloat(key);
	}

	private void SetOptionalFloat(string key, float? value) {
		if (value == null) {
			PlayerPrefs.DeleteKey(key);
		} else {
			PlayerPrefs.SetFloat(key, (float)value);
		}
	}

	private static string Serialize(object o) {
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		MemoryStream memStream = new MemoryStream();
		BinaryFormatter binForm = new BinaryFormatter();
		binForm.Serialize(memStream, o);
		memStream.Flush();
		string s = System.Convert.ToBase64String(memStream.ToArray());
		memStream.Close();
		return s;
	}

	private static object Deserialize(string s) {
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		BinaryFormatter binForm = new BinaryFormatter();
		MemoryStream memStream = new MemoryStream(System.Convert.FromBase64String(s));
		object o = binForm.Deserialize(memStream);
		memStream.Close();
		return o;
	}
}
