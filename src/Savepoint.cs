using System;

/// <summary>
/// A passed totem the level can restart from: the heading there and the coins gathered by then.
/// Two savepoints are equal when their totem ids are.
/// </summary>
[Serializable]
public class Savepoint {
	public int totemId;
	public MovementDirection direction;
	public int coins;

	public Savepoint(int totemId, MovementDirection direction) {
		this.totemId = totemId;
		this.direction = direction;
	}

	public override bool Equals(object obj) {
		Savepoint sp = obj as Savepoint;
		return sp != null && totemId == sp.totemId;
	}

	public override int GetHashCode() {
		return totemId;
	}
}
