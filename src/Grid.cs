/*
 * Draws a width-by-height grid of unit cells on startup as one LineRenderer polyline. Start snakes
 * through every vertical line, returns to the origin, snakes through every horizontal line, then
 * projects the points onto the XZ plane.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Grid : MonoBehaviour {
	public Transform selectedCell;
	[Tooltip("Width of the grid in cells")]
	public int width;
	[Tooltip("Height of the grid in cells")]
	public int height;

	// Use this for initialization
	public void Start () {
		List<Vector3> gridLine = new List<Vector3>();
		Vector2 currentLocation = new Vector2(0,0);
		gridLine.Add(currentLocation);
		Vector2[] directions = new Vector2[4];
		int directionSelect = 0;
		// Steps cycle up, right, down, right; with width 2 and height 2 the path visits
		// (0,2),(1,2),(1,0),(2,0),(2,2), then stops before (3,2).
		directions[0] = new Vector2(0, height);
		directions[1] = new Vector2(1, 0);
		directions[2] = new Vector2(0, -height);
		directions[3] = new Vector2(1, 0);
		Vector2 newPosition;
		while(true) {
			newPosition = currentLocation + directions[directionSelect];
			directionSelect++;
			if(newPosition.x > width) {
				break;
			}
			gridLine.Add(newPosition);
			currentLocation = newPosition;
			if(directionSelect == 4) {
				directionSelect = 0;
			}
		}
		currentLocation = new Vector2(0,0);
		gridLine.Add(currentLocation);
		Vector2[] secondGridLineDirections = new Vector2[4];
		// Same snake turned sideways, covering the horizontal lines y = 0 to height.
		secondGridLineDirections[0] = new Vector2(width, 0);
		secondGridLineDirections[1] = new Vector2(0, 1);
		secondGridLineDirections[2] = new Vector2(-width, 0);
		secondGridLineDirections[3] = new Vector2(0, 1);
		directionSelect = 0;
		while(true) {
			newPosition = currentLocation + secondGridLineDirections[directionSelect];
			directionSelect++;
			if(newPosition.y > height) {
				break;
			}
			gridLine.Add(newPosition);
			currentLocation = newPosition;
			if(directionSelect == 4) {
				directionSelect = 0;
			}
		}
		// Needs a LineRenderer on this object.
		LineRenderer lr = GetComponent<LineRenderer>();
		lr.SetWidth(0.11f, 0.11f);
		lr.SetVertexCount(gridLine.Count);
		for(int i = 0; i < gridLine.Count; i++) {
			// 2D y becomes world z, and the -0.5 shift puts cell centres on integer coordinates.
			lr.SetPosition(i, new Vector3(gridLine[i].x-0.5f, 0, gridLine[i].y-0.5f));
		}
	}
}
