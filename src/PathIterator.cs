/*
 * Walks a route across a LevelMap one walkable point at a time from a start point and heading.
 * Each MoveNext tries straight ahead, then a 90° counter-clockwise turn, then a clockwise one,
 * adopting the new heading when it turns. When none of the three is walkable the heading becomes
 * None, which ends iteration and makes Current throw. The object is its own enumerator, so it can
 * be walked only once and Reset throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class PathIterator : IEnumerator<MapPoint>, IEnumerable {
    public PathIterator(MapPoint start, MovementDirection direction, LevelMap map) {
        point = start;
        this.direction = direction;
        this.map = map;
    }

    /// <summary>
    /// Before the first MoveNext this returns the start point itself.
    /// </summary>
    public MapPoint Current {
        get {
            if (direction == MovementDirection.None) {
                throw new InvalidOperationException();
            }
            return point;
        }
    }

    object IEnumerator.Current {
        get {
            if (direction == MovementDirection.None) {
                throw new InvalidOperationException();
            }
            return point;
        }
    }

    /// <summary>
    /// Returns this, so a foreach continues from wherever the walk already is.
    /// </summary>
    public IEnumerator GetEnumerator() {
        return this;
    }

    /// <summary>
    /// Straight ahead is checked first, so the walk only turns when forward is blocked, and
    /// counter-clockwise wins when both sides are open.
    /// </summary>
    public bool MoveNext() {
        if (direction == MovementDirection.None) {
            return false;
        }
        MapPoint next = point.Next(direction);
        if (map.IsWalkablePoint(next)) {
            point = next;
            return true;
        }
        next = point.Next(direction.CCW90());
        if (map.IsWalkablePoint(next)) {
            point = next;
            direction = direction.CCW90();
            return true;
        }
        next = point.Next(direction.CW90());
        if (map.IsWalkablePoint(next)) {
            point = next;
            direction = direction.CW90();
            return true;
        }
        // Terminal state: every later MoveNext returns false at once.
        direction = MovementDirection.None;
        return false;
    }

    public void Reset() {
        throw new NotImplementedException();
    }

    public void Dispose() {
    }
    private MapPoint point;
    private MovementDirection direction;
    private LevelMap map;
}
