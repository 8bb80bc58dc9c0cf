using System;

/// <summary>
/// The player's way through the levels. Level ids are "0", "1", ...; every level up to
/// lastOpenedLevel is opened.
/// </summary>
[Serializable]
public class Progress {

	public class NoMoreLevelsException : Exception {}

	public string currentLevel = "0";
	public string lastPlayedLevel;
	public string lastOpenedLevel = "0";
	// Set when a level gets opened; the map animates that level and clears it.
	public bool newLevelOpenedFlag;

	public bool IsFirstLevel(string levelID) {
		return levelID == "0";
	}

	public string NextLevelID() {
		return "0";
	}

	/// <summary>
	/// The id after levelID when that level's file exists; otherwise NoMoreLevelsException.
	/// </summary>
	public string NextLevelID(string levelID) {
		string next = (Convert.ToInt32(levelID) + 1).ToString();
		if (ConfigManager.instance.LoadContentsForLevel(next) == null) {
			throw new NoMoreLevelsException();
		}
		return next;
	}

	/// <summary>
	/// isNew is true for the last opened level.
	/// </summary>
	public bool IsLevelOpened(string levelID, out bool isNew) {
		isNew = levelID == lastOpenedLevel;
		return Convert.ToInt32(levelID) <= Convert.ToInt32(lastOpenedLevel);
	}

	/// <summary>
	/// Moves on to the next level, opening it when it is past the last opened one. Throws
	/// NoMoreLevelsException at the end of the game, changing nothing.
	/// </summary>
	public void MoveToNextLevel() {
		currentLevel = NextLevelID(currentLevel);
		if (Convert.ToInt32(currentLevel) > Convert.ToInt32(lastOpenedLevel)) {
			lastOpenedLevel = currentLevel;
			newLevelOpenedFlag = true;
		}
	}
}
