/*
 * Base component linking a scene object to a MapPoint through a plain get/set property.
 */
using UnityEngine;

public class MapObject : MonoBehaviour {
    private MapPoint _mapPoint;
    public MapPoint mapPoint
    {
        get
        {
            return _mapPoint;
        }
        set
        {
            _mapPoint = value;
        }
    }
}
