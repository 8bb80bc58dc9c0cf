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
		if ((object)sp == null) {
			return false;
		}
		return totemId == sp.totemId;
	}

	public override int GetHashCode() {
		return totemId;
	}

	public static bool operator ==(Savepoint a, Savepoint b) {
		if ((object)a == null || (object)b == null) {
			return (object)a == (object)b;
		}
		return a.totemId == b.totemId;
	}

	public static bool operator !=(Savepoint a, Savepoint b) {
		return !(a == b);
	}
}
