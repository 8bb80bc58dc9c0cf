using System;

/// <summary>
/// One of the four grid directions, or None. Compared by value, so copies read back from saved
/// preferences equal the static instances.
/// </summary>
[Serializable]
public class MovementDirection {
	public static readonly MovementDirection None = new MovementDirection(0, 0);
	public static readonly MovementDirection Up = new MovementDirection(0, 1);
	public static readonly MovementDirection Down = new MovementDirection(0, -1);
	public static readonly MovementDirection Left = new MovementDirection(-1, 0);
	public static readonly MovementDirection Right = new MovementDirection(1, 0);

	public readonly int x;
	public readonly int y;

	private MovementDirection(int x, int y) {
		this.x = x;
		this.y = y;
	}

	private static MovementDirection FromXY(int x, int y) {
		if (x == 0 && y == 1) {
			return Up;
		} else if (x == 0 && y == -1) {
			return Down;
		} else if (x == -1 && y == 0) {
			return Left;
		} else if (x == 1 && y == 0) {
			return Right;
		}
		return None;
	}

	/// <summary>
	/// Turned clockwise: Up, Right, Down, Left, Up.
	/// </summary>
	public MovementDirection CW90() {
		return FromXY(y, -x);
	}

	/// <summary>
	/// Turned counter-clockwise: Up, Left, Down, Right, Up.
	/// </summary>
	public MovementDirection CCW90() {
		return FromXY(-y, x);
	}

	public MovementDirection opposite() {
		return FromXY(-x, -y);
	}

	public string asString() {
		if (this == Up) {
			return "up";
		} else if (this == Down) {
			return "down";
		} else if (this == Left) {
			return "left";
		} else if (this == Right) {
			return "right";
		}
		return "none";
	}

	/// <summary>
	/// "up", "down", "left" or "right"; anything else is None.
	/// </summary>
	public static MovementDirection FromString(string s) {
		switch (s) {
		case "up":
			return Up;
		case "down":
			return Down;
		case "left":
			return Left;
		case "right":
			return Right;
		default:
			return None;
		}
	}

	/// <summary>
	/// The direction of the step from a to b along the axis with the larger difference; None when
	/// the points share x and y.
	/// </summary>
	public static MovementDirection DirectionBetweenPoints(MapPoint a, MapPoint b) {
		int dx = b.x - a.x;
		int dy = b.y - a.y;
		if (dx == 0 && dy == 0) {
			return None;
		}
		if (Math.Abs(dx) >= Math.Abs(dy)) {
			return dx > 0 ? Right : Left;
		}
		return dy > 0 ? Up : Down;
	}

	public override bool Equals(object obj) {
		MovementDirection d = obj as MovementDirection;
		if ((object)d == null) {
			return false;
		}
		return x == d.x && y == d.y;
	}

	public override int GetHashCode() {
		return x * 397 ^ y;
	}

	public static bool operator ==(MovementDirection a, MovementDirection b) {
		if ((object)a == null || (object)b == null) {
			return (object)a == (object)b;
		}
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(MovementDirection a, MovementDirection b) {
		return !(a == b);
	}
}
