using UnityEngine;

/// <summary>
/// Moves its object distance tiles along direction and back again, over and over.
/// </summary>
public class StormScript : MonoBehaviour {

	public MovementDirection direction;
	public int distance;
	// Tiles per second
	public float speed = 1f;

	private Vector3 startPosition;
	private float travelled;

	public void Start () {
		startPosition = transform.position;
	}

	public void Update () {
		travelled += speed * Time.deltaTime;
		float offset = Mathf.PingPong(travelled, distance);
		transform.position = startPosition + new Vector3(direction.x, 0, direction.y) * offset;
	}
}
