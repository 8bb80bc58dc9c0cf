using UnityEngine;

/// <summary>
/// Holds no behaviour; it can serve as a component marker.
/// </summary>
public class MagicPlatformScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
