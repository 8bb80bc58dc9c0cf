using UnityEngine;

/// <summary>
/// The two ends of a stairway. Each step is a child with a trigger collider tagged
/// "StairwayStep"; a walker touching one walks to the other.
/// </summary>
public class Stairway : MonoBehaviour {
	public Transform upperStep;
	public Transform lowerStep;
}
