/*
 * Describes one floor tile on a lane for CSV export: csv_name maps Wood, Bamboo and Riff to fixed
 * tokens, and csv_args is empty here, though subclasses may override it.
 */
using UnityEngine;
using System;

public class FloorTile : ICSVConvertable {
    public FloorTile(FloorTileType t, int lane, int hgroup = 0) {
        this.type = t;
        this.lane_id = lane;
        this.hideGroup = hgroup;
    }

    public FloorTileType type { get; private set; }
    public string csv_name {
        get {
            switch (type) {
            case FloorTileType.Wood:
                return "tile_wood_1";
            case FloorTileType.Bamboo:
                return "tile_bamboo_1";
            case FloorTileType.Riff:
                return "tile_riff";
            }
            // Every other type, including MagicPlatform, gets an empty name.
            return String.Empty;
        }
    }
    public int lane_id;
    public int hideGroup { get; private set; }
    public virtual string[] csv_args {
        get {
            return new string[0];
        }
    }
}
