/*
 * Describes one placed map object and turns it into a CSV row name plus arguments through the
 * ICSVConvertable pair csv_name and csv_args. The base class maps the ConstructionObject value to
 * a fixed token and builds the shared modifiers. Each subclass overrides csv_args_list, calls the
 * base first and appends its own key=value items, so shared arguments always come before the
 * specific ones. csv_args only converts that list to an array.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Fields are public and mutable, and the CSV properties read them on every access, so changes made
/// after construction show up in later output.
/// </summary>
public class Construction : ICSVConvertable {
    /// <summary>
    /// floorOffset always starts at 0 and scale defaults to 1, which csv_args_list treats as the
    /// value to leave out.
    /// </summary>
    public Construction(ConstructionObject t, int x, int y, int floor, int r, float s = 1f) {
        type = t;
        position = new MapPoint(x, y, floor);
        rotation = r;
        scale = s;
        floorOffset = 0;
    }
    public ConstructionObject type;
    public MapPoint position;
    public int rotation;
    public float scale;
    public float floorOffset;

    public string csv_name {
        get {
            switch (type) {
            case ConstructionObject.Bamboo:
                {
                    return "bamboo";
                }
            case ConstructionObject.Lily:
                {
                    return "lily";
                }
            case ConstructionObject.Totem:
                {
                    return "totem_1";
                }
            case ConstructionObject.Palm:
                {
                    return "palm";
                }
            case ConstructionObject.ArchDecor:
                {
                    return "arch_1";
                }
            case ConstructionObject.Puddle:
                {
                    return "puddle";
                }
            case ConstructionObject.BambooInBush:
                {
                    return "bamboo_in_bush";
                }
            case ConstructionObject.Stone:
                {
                    return "stone";
                }
            case ConstructionObject.Hole:
                {
                    return "hole";
                }
            case ConstructionObject.Water:
                {
                    return "water";
                }
            case ConstructionObject.Stairway:
                {
                    return "stairway";
                }
            case ConstructionObject.ArchInBush:
                {
                    return "arch_in_bush";
                }
            case ConstructionObject.Arch:
                {
                    return "arch";
                }
            case ConstructionObject.RocksEntrance:
                {
                    return "rocks_entrance";
                }
            case ConstructionObject.Door:
                {
                    return "door";
                }
            // Opening and closing buttons both write "button"; in the output they differ only by
            // the action=close argument that DoorClosingButton appends.
            case ConstructionObject.DoorOpeningButton:
            case ConstructionObject.DoorClosingButton:
                {
                    return "button";
                }
            case ConstructionObject.Storm:
                {
                    return "storm";
                }
            case ConstructionObject.Coin:
                {
                    return "coin";
                }
            case ConstructionObject.Spikes:
                {
                    return "spikes";
                }
            case ConstructionObject.Hide:
                {
                    return "hide";
                }
            case ConstructionObject.Exit:
                {
                    // Exit gets an empty name, and csv_args_list below also returns no arguments
                    // for it.
                    return string.Empty;
                }
            case ConstructionObject.Palm_2:
                {
                    return "palm_2";
                }
            case ConstructionObject.Palm_3:
                {
                    return "palm_3";
                }
            case ConstructionObject.Alligator:
                {
                    return "alligator";
                }
            case ConstructionObject.Statue:
                {
                    return "statue";
                }
            case ConstructionObject.JungleHead:
                {
                    return "jungle_head";
                }
            case ConstructionObject.FishBlue:
                {
                    return "fish_blue";
                }
            case ConstructionObject.FishRed:
                {
                    return "fish_red";
                }
            case ConstructionObject.FishYellow:
                {
                    return "fish_yellow";
                }
            case ConstructionObject.Rock_Corner:
                {
                    return "rock_corner";
                }
            case ConstructionObject.Rock_End:
                {
                    return "rock_end";
                }
            case ConstructionObject.Rock_1:
                {
                    return "rock_1";
                }
            case ConstructionObject.Rock_2:
                {
                    return "rock_2";
                }
            case ConstructionObject.Boss: {
                    return "boss";
                }
            // Any ConstructionObject value without a case here yields null, not an empty string.
            default:
                {
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Builds a fresh array on each read through the virtual csv_args_list, so subclass additions
    /// are included without overriding this property.
    /// </summary>
    public virtual string[] csv_args {
        get {
            return csv_args_list.ToArray();
        }
    }

    /// <summary>
    /// Writes only values that differ from their defaults, in the fixed order scale, rotate, floor;
    /// position x and y and floorOffset are not written.
    /// </summary>
    protected virtual List<string> csv_args_list {
        get {
            List<string> args = new List<string>();
            // Returning before the checks means an Exit never carries scale, rotation or floor
            // even when they are set, and subclasses get an empty list to append to.
            if (type == ConstructionObject.Exit) {
                return args;
            }
            // Exact float comparison: any scale other than exactly 1 is written, e.g. 1.5 becomes
            // scale=1.50 and 0.999 becomes scale=1.00.
            if (scale != 1) {
                // F2 with the invariant culture always uses a dot, so a locale with comma decimals
                // cannot produce 1,50.
                args.Add("scale=" + scale.ToString("F2", CultureInfo.InvariantCulture));
            }
            if (rotation != 0) {
                args.Add("rotate=" + rotation.ToString());
            }
            // Only the floor is taken from position; an object on floor 0 at any x, y gets no
            // position argument at all.
            if (position.floor != 0) {
                args.Add("floor=" + position.floor.ToString());
            }
            return args;
        }
    }
}
/// <summary>
/// Coin always passes rotation 0 and scale 1, so besides floor its only possible argument is
/// direction=down.
/// </summary>
public class Coin : Construction {
    public Coin(int x, int y, int floor, bool bottom = false) : base(ConstructionObject.Coin, x, y, floor, 0) {
        this.bottom = bottom;
    }
    public bool bottom;

    protected override List<string> csv_args_list {
        get {
            List<string> args = base.csv_args_list;
            if (bottom) {
                args.Add("direction=down");
            }
            return args;
        }
    }
}
/// <summary>
/// Example: a Totem on floor 0 with rotation 90 and id 2 gives ["rotate=90", "id=2"]; id is always
/// written, even when it is 0.
/// </summary>
public class Totem : Construction {
    public Totem(int x, int y, int floor, int r, int id) : base(ConstructionObject.Totem, x, y, floor, r) {
        this.id = id;
    }

    public int id;
    public MovementDirection direction;

    protected override List<string> csv_args_list {
        get {
            List<string> args = base.csv_args_list;
            args.Add("id=" + id.ToString());
            return args;
        }
    }
}
/// <summary>
/// id and closed are fixed at construction; the door is closed unless false is passed.
/// </summary>
public class Door : Construction {
    public Door(int x, int y, int floor, int r, int id, bool closed = true) : base(ConstructionObject.Door, x, y, floor, r) {
        this.id = id;
        this.closed = closed;
    }
    public int id { get; private set; }
    public bool closed { get; private set; }

    /// <summary>
    /// Example: a Door on floor 1, rotation 0, id 3, closed false gives ["floor=1", "id=3",
    /// "opened"]; a closed door writes no state item.
    /// </summary>
    protected override List<string> csv_args_list {
        get {
            List<string> args = base.csv_args_list;
            args.Add("id=" + id.ToString());
            // "opened" is a bare flag with no value, unlike the other key=value items.
            if (!closed) {
                args.Add("opened");
            }
            return args;
        }
    }
}
/// <summary>
/// doorId refers to a Door by that door's id; nothing here checks that such a door exists.
/// </summary>
public class DoorOpeningButton : Construction {
    public DoorOpeningButton(int x, int y, int floor, int r, int doorId) : base(ConstructionObject.DoorOpeningButton, x, y, floor, r) {
        this.doorId = doorId;
    }
    public int doorId { get; private set; }

    protected override List<string> csv_args_list {
        get {
            List<string> args = base.csv_args_list;
            args.Add("doorid=" + doorId.ToString());
            return args;
        }
    }
}
public class DoorClosingButton : Construction {
    public DoorClosingButton(int x, int y, int floor, int r, int doorId) : base(ConstructionObject.DoorClosingButton, x, y, floor, r) {
        this.doorId = doorId;
    }
    public int doorId { get; private set; }

    protected override List<string> csv_args_list {
        get {
            List<string> args = base.csv_args_list;
            args.Add("doorid=" + doorId.ToString());
            // Appended after doorid, so a closing button's list always ends with action=close.
            args.Add("action=close");
            return args;
        }
    }
}
/// <summary>
/// Storm passes rotation 0 to the base, so its heading is carried by direction rather than rotate.
/// </summary>
public class Storm : Construction {
    public Storm(int x, int y, int floor, MovementDirection direction, int distance) : base(ConstructionObject.Storm, x, y, floor, 0) {
        this.direction = direction;
        this.distance = distance;
    }
    public MovementDirection direction;
    public int distance;

    protected override List<string> csv_args_list {
        get {
            List<string> args = base.csv_args_list;
            // Direction text comes from MovementDirection.asString; distance is written as a plain
            // integer, also when it is 0.
            args.Add("direction=" + direction.asString());
            args.Add("distance=" + distance.ToString());
            return args;
        }
    }
}
/// <summary>
/// group is always written, e.g. group=0 for the default.
/// </summary>
public class Hide : Construction {
    public Hide(int x, int y, int floor, int group) : base(ConstructionObject.Hide, x, y, floor, 0) {
        this.group = group;
    }
    public int group;

    protected override List<string> csv_args_list {
        get {
            List<string> args = base.csv_args_list;
            args.Add("group=" + group.ToString());
            return args;
        }
    }
}
