using System;

/// <summary>
/// A boost of the inventory. Level 0 is locked; levels run up to MaxLevel. name and description
/// are keys of the language table.
/// </summary>
[Serializable]
public class Boost {

	// The order indexes the inventory's icon and animation arrays.
	public enum Type {
		Fire,
		Ice,
		Coal,
		Shaman
	}

	public class BoostLevelOutOfBoundsException : Exception {}

	public const int MaxLevel = 9;

	public Type type;
	public int level;
	// Set once the boost was first used; after that it acts only by chance.
	public bool triggered;

	public Boost(Type type, int level) {
		this.type = type;
		this.level = level;
	}

	public bool locked {
		get {
			return level == 0;
		}
	}

	public string name {
		get {
			return "boost_" + type.ToString().ToLower() + "_name";
		}
	}

	public string description {
		get {
			return "boost_" + type.ToString().ToLower() + "_description";
		}
	}

	public bool MaxLevelReached() {
		return level >= MaxLevel;
	}

	/// <summary>
	/// Always true before the first use; then true with a chance of level x 10 %.
	/// </summary>
	public bool WillTrigger() {
		if (!triggered) {
			return true;
		}
		return UnityEngine.Random.Range(0, 10) < level;
	}
}
