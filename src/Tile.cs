using UnityEngine;

/// <summary>
/// A floor tile placed by the level; LevelScript keeps it by its map point.
/// </summary>
public class Tile : MapObject {
}
