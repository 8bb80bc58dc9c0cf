/*
 * Defines a map size of width, height and floors, numbered floor tile kinds, and a serializable
 * set of tutorial event kinds.
 */
using System;
using System.Collections;

using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public struct MapSize {
    public int width;
    public int height;
    public int floors;
}
public enum FloorTileType {
    Wood = 1,
    Bamboo = 2,
    MagicPlatform = 3,
    Riff = 4
}
[Serializable]
public enum TutorialEventType {
    Turn,
    Breakthrough,
    Shoot,
    Puddle,
    Jump,
    ChangeLane,
    Spikes,
    Arch
}
