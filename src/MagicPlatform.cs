/// <summary>
/// FloorTile of type MagicPlatform holding a direction and a directionOnExit, both set once in the
/// constructor; hideGroup is always 0.
/// </summary>
public class MagicPlatform : FloorTile {
    public MagicPlatform(int lane, MovementDirection dir, MovementDirection edir) : base(FloorTileType.MagicPlatform, lane, 0) {
        this.direction = dir;
        this.directionOnExit = edir;
    }

    public MovementDirection direction { get; private set; }
    public MovementDirection directionOnExit { get; private set; }
}
