using System;

/// <summary>
/// A cell of the level grid: x and y on a floor. Compared by value, so it serves as a dictionary
/// key and is stored with the level preferences.
/// </summary>
[Serializable]
public struct MapPoint {
	public int x;
	public int y;
	public int floor;

	public MapPoint(int x, int y, int floor) {
		this.x = x;
		this.y = y;
		this.floor = floor;
	}

	/// <summary>
	/// The cell n steps along dir on the same floor.
	/// </summary>
	public MapPoint Next(MovementDirection dir, int n = 1) {
		return new MapPoint(x + dir.x * n, y + dir.y * n, floor);
	}

	public override bool Equals(object obj) {
		return obj is MapPoint && this == (MapPoint)obj;
	}

	public override int GetHashCode() {
		return (x * 397 ^ y) * 397 ^ floor;
	}

	public static bool operator ==(MapPoint a, MapPoint b) {
		return a.x == b.x && a.y == b.y && a.floor == b.floor;
	}

	public static bool operator !=(MapPoint a, MapPoint b) {
		return !(a == b);
	}

	public override string ToString() {
		return "(" + x + ", " + y + ", " + floor + ")";
	}
}
