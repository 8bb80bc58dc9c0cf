using UnityEngine;

/// <summary>
/// Turns the touch (mouse button 0) into gestures for the level it is a child of: a short touch
/// that barely moves is a Tap, a longer move is a swipe, reported once per touch as soon as it is
/// long enough. In diagonalSwipeMode (the isometric view) the screen quadrants map to the map
/// directions: up-right is Right, up-left Up, down-left Left, down-right Down. While
/// enableDragging every move of the touch is also reported as a drag.
/// </summary>
public class GestureRecognizer : MonoBehaviour {

	public bool diagonalSwipeMode = true;
	public bool enableDragging;

	// In screen pixels.
	public float minSwipeDistance = 50f;
	public float maxTapDistance = 20f;
	// In real seconds, so taps still count while the game time is stopped.
	public float maxTapDuration = 0.3f;

	private LevelScript level;
	private bool touching;
	private bool swiped;
	private Vector2 startPosition;
	private Vector2 lastPosition;
	private float startTime;

	void Start () {
		level = GetComponentInParent<LevelScript>();
	}

	void Update () {
		Vector2 position = Input.mousePosition;
		if (Input.GetMouseButtonDown(0)) {
			touching = true;
			swiped = false;
			startPosition = position;
			lastPosition = position;
			startTime = Time.realtimeSinceStartup;
		}
		if (!touching) {
			return;
		}

		if (enableDragging && position != lastPosition) {
			level.OnDragGesture(position - lastPosition);
		}
		lastPosition = position;

		Vector2 move = position - startPosition;
		if (!swiped && move.magnitude >= minSwipeDistance) {
			swiped = true;
			level.OnUserGesture(SwipeGesture(move));
		}

		if (!Input.GetMouseButton(0)) {
			touching = false;
			if (!swiped && move.magnitude <= maxTapDistance && Time.realtimeSinceStartup - startTime <= maxTapDuration) {
				level.OnUserGesture(Gesture.Tap);
			}
		}
	}

	private Gesture SwipeGesture (Vector2 move) {
		if (diagonalSwipeMode) {
			if (move.y >= 0) {
				return move.x >= 0 ? Gesture.SwipeRight : Gesture.SwipeUp;
			}
			return move.x < 0 ? Gesture.SwipeLeft : Gesture.SwipeDown;
		}
		if (Mathf.Abs(move.x) >= Mathf.Abs(move.y)) {
			return move.x >= 0 ? Gesture.SwipeRight : Gesture.SwipeLeft;
		}
		return move.y >= 0 ? Gesture.SwipeUp : Gesture.SwipeDown;
	}
}
