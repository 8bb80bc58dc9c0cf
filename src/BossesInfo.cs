/*
 * Plain struct of six public numeric fields implementing ICSVConvertable; reading either of its
 * CSV properties throws NotImplementedException.
 */
using UnityEngine;
using System;

public struct BossesInfo : ICSVConvertable {
    public int max;
    public int total;
    public float spawnInterval;
    public float speedupDelay;
    public int coinsMin;
    public int coinsMax;
    public string csv_name {
        get {
            throw new NotImplementedException();
        }
    }
    public string[] csv_args {
        get {
            throw new NotImplementedException();
        }
    }
}
