/*
 * Moves a grid object across map tiles in fixed steps and reports its progress through each tile.
 * FixedUpdate runs one of three modes: following a stairway to its other step, sliding diagonally
 * into the next lane, or walking straight along direction while drifting out any sideways offset.
 * Straight walking passes through phases in each tile: entering its center, leaving it, nearing
 * the border, and then switching mapPoint once the world position maps to the next tile. Each
 * change calls a virtual hook first and then the matching event.
 */
using UnityEngine;

public class WalkerScript : MapObject {

	public float speed = 0.5f;
	protected bool moving;
	public bool inCenter {
		get; private set;
	}
	/// <summary>
	/// Set when the center is left and cleared on each tile change; it stops the center from being
	/// entered twice in one tile and gates the border check.
	/// </summary>
	public bool passedCenter;
	private bool turning;
	private Quaternion fromTurningRotation = Quaternion.identity;
	private Quaternion toTurningRotation = Quaternion.identity;
	private float turningStartTime;
	public float turnDuration = 0.1f;
	public MapPoint previousMapPoint {
		get; private set;
	}
	public MovementDirection direction {
		get; private set;
	}	
	public Lane lane { 
		get; private set; 
	}

	public float centerOffsetX;
	public float centerOffsetY;

	private bool walkingStairway;
	private Vector3 destStairwayStep = Vector3.zero;
	private bool downstairs;
	public float floorOffset;

	/// <summary>
	/// Collider of the step the last stairway walk headed for; its trigger is ignored until the
	/// walker leaves it, so arriving does not start a walk back.
	/// </summary>
	private Collider blockedStairwayCollider;
	public Vector3 tileEnterPosition;

	/// <summary>
	/// Set when the border is approached; only then may FixedUpdate switch mapPoint to the tile
	/// under the walker.
	/// </summary>
	private bool exitingTile;

	public event System.Action<WalkerScript, MapPoint> evChangingLaneStart;
	public event System.Action<WalkerScript, MapPoint> evChangingLaneEnd;
	public event System.Action<WalkerScript> evChangeMapPosition;
	public event System.Action<WalkerScript, MovementDirection, MovementDirection> evChangeDirection;
	public event System.Action<WalkerScript> evEnterTileCenter;
	public event System.Action<WalkerScript> evLeftTileCenter;
	public event System.Action<WalkerScript> evApproachedToBorder;

	public event System.Action<WalkerScript, bool> evStartedWalkingStairway;
	public event System.Action<WalkerScript, bool> evStoppedWalkingStairway;


	public virtual void Start () {
		lane = Lane.Middle;
	}

	protected bool changingLane;
	private Vector3 laneChangeStartPos;
	private Vector3 laneChangeEndPos;
	private MapPoint laneChangeEndPoint;
	private Lane futureLane;

	/// <summary>
	/// Starts a slide toward map point p; the motion itself runs in FixedUpdate, and only while
	/// moving. cx and cy decide which side p lies on relative to direction. For example, facing Up
	/// with p.x below mapPoint.x counts as the opposite side, so Right becomes Middle and Middle
	/// becomes Left. Otherwise Left becomes Middle and Middle becomes Right. Moving past an outer
	/// lane logs the tag and throws UnityException before changingLane is set.
	/// </summary>
	public void ChangeLane (MapPoint p) {
		laneChangeStartPos = transform.localPosition;
		laneChangeEndPos = LevelScript.MapPointToWorld(p);
		laneChangeEndPoint = p;
		int cx = p.x - mapPoint.x;
		int cy = p.y - mapPoint.y;
		bool hasOppositeDirection = false;
		if ((cx < 0 && direction == MovementDirection.Up) || (cx > 0 && direction == MovementDirection.Down)) {
			hasOppositeDirection = true;
		} else if ((cy < 0 && direction == MovementDirection.Left) || (cy > 0 && direction == MovementDirection.Right)) {
			hasOppositeDirection = true;
		}
		if (hasOppositeDirection) {
			if (lane == Lane.Right) {
				futureLane = Lane.Middle;
			} else if (lane == Lane.Middle) {
				futureLane = Lane.Left;
			} else {
				Debug.Log(gameObject.tag);
				throw new UnityException();
			}
		} else {
			if (lane == Lane.Left) {
				futureLane = Lane.Middle;
			} else if (lane == Lane.Middle) {
				futureLane = Lane.Right;
			} else {
				Debug.Log(gameObject.tag);
				throw new UnityException();
			}
		}
		changingLane = true;
		OnChangingLaneStart(laneChangeEndPoint);
		if (evChangingLaneStart != null) {
			evChangingLaneStart(this, laneChangeEndPoint);
		}
	}

	/// <summary>
	/// The lane is committed and the end events fire before the tile switch. ChangeMapPosition then
	/// resets the tile flags, and EnterTileCenter marks the walker centered without waiting for the
	/// threshold check. Any sideways offset left from the tile center becomes compensation.
	/// </summary>
	private void StopChangingLane () {
		changingLane = false;
		lane = futureLane;
		OnChangingLaneEnd(laneChangeEndPoint);
		if (evChangingLaneEnd != null) {
			evChangingLaneEnd(this, laneChangeEndPoint);
		}
		ChangeMapPosition(laneChangeEndPoint);
		EnterTileCenter();
		Vector2 tileCenter = LevelScript.MapPointTo2DWorld(mapPoint);
		if (direction == MovementDirection.Up || direction == MovementDirection.Down) {
			compensation = new Vector2(transform.position.x - tileCenter.x, 0);
		} else if (direction == MovementDirection.Left || direction == MovementDirection.Right) {
			compensation = new Vector2(0, transform.position.z - tileCenter.y);
		} else {
			compensation = Vector2.zero;
		}
	}

	/// <summary>
	/// Places the walker at p at once, on its floor offset, and marks it centered with the exit
	/// flags cleared; no events fire. A point with no floor tile is logged and ignored.
	/// </summary>
	public void MoveTo (MapPoint p) {
		if (LevelScript.levelMap.floor[p.x, p.y, p.floor] == null) {
			Debug.LogError("Can't put object to map point " + p + ": no floor tile " + this);
			return;
		}
		mapPoint = p;
		Vector3 wp = LevelScript.MapPointToWorld(mapPoint);
		transform.position = new Vector3(wp.x, wp.y + floorOffset, wp.z);
		inCenter = true;
		exitingTile = false;
		passedCenter = false;
	}

	public virtual void WalkTo (MovementDirection direction) {
		previousMapPoint = mapPoint;
		moving = true;
		SetMovementDirection(direction);
	}

	private Vector2 compensation = Vector2.zero;

	/// <summary>
	/// A repeated direction returns at once, leaving rotation and compensation unchanged. A nonzero
	/// angle starts an animated yaw by that many degrees from the current rotation; zero snaps to
	/// the fixed facing for d.
	/// </summary>
	protected void SetMovementDirection (MovementDirection d, float angle = 0) {
		if (direction == d) {
			return;
		}
		if (angle != 0) {
			fromTurningRotation = transform.localRotation;
			toTurningRotation = Quaternion.Euler(new Vector3(fromTurningRotation.eulerAngles.x, 
				fromTurningRotation.eulerAngles.y + angle, 
				fromTurningRotation.eulerAngles.z));
			turning = true;
			turningStartTime = Time.time;
		} else {
			SetWatchDirection(d);
		}
		MovementDirection oldd = direction;
		direction = d;
		OnChangeDirection(oldd, direction);
		if (evChangeDirection != null) {
			evChangeDirection(this, oldd, direction);
		}

		// Compensation is the offset from the tile center across the new heading: x for Up/Down,
		// and world z against the 2D center's y for Left/Right.
		Vector2 tileCenter = LevelScript.MapPointTo2DWorld(mapPoint);
		if (direction == MovementDirection.Up || direction == MovementDirection.Down) {
			compensation = new Vector2(transform.position.x - tileCenter.x, 0);
		} else if (direction == MovementDirection.Left || direction == MovementDirection.Right) {
			compensation = new Vector2(0, transform.position.z - tileCenter.y);
		} else {
			compensation = Vector2.zero;
		}
	}

	/// <summary>
	/// Yaw in degrees for each facing: Up 0, Right 90, Down 180, Left -90; any other value leaves
	/// the rotation alone.
	/// </summary>
	public void SetWatchDirection (MovementDirection d) {
		if (d == MovementDirection.Right) {
			transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
		} else if (d == MovementDirection.Up) {
			transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		} else if (d == MovementDirection.Down) {
			transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
		} else if (d == MovementDirection.Left) {
			transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
		}
	}

	/// <summary>
	/// Without animated, the walker snaps to the new direction.
	/// </summary>
	public void TurnLeft (bool animated = false) {
		MovementDirection n = direction.CCW90();
		if (animated) {
			SetMovementDirection(n, -90);
		} else {
			SetMovementDirection(n);
		}
	}

	public void TurnRight (bool animated = false) {
		MovementDirection n = direction.CW90();
		if (animated) {
			SetMovementDirection(n, 90);
		} else {
			SetMovementDirection(n);
		}
	}

	/// <summary>
	/// Only the moving flag changes; a stairway walk in progress goes on, since FixedUpdate checks
	/// walkingStairway first.
	/// </summary>
	public virtual void StopWalking () {
		moving = false;
	}

	public virtual void ResumeWalking () {
		moving = true;
	}

	public virtual bool IsWalking () {
		return moving;
	}
	
	public virtual void FixedUpdate () {
		// Heads straight for the target step, raised by floorOffset, and stops within 0.1 units.
		// Returning here also pauses turn interpolation until the stair walk ends.
		if (walkingStairway) {
			Vector3 destination = new Vector3(destStairwayStep.x, destStairwayStep.y + floorOffset, destStairwayStep.z);
			Vector3 sv = (destination - transform.position).normalized;
			Vector3 dv = sv * GetSpeed() * Time.fixedDeltaTime;
			transform.Translate(dv.x, dv.y, dv.z, Space.World);
			if (Vector3.Distance (transform.position, destination) < 0.1f) {
				StopWalkingStairway();
			}
			return;
		} else if (moving && changingLane) {
			Vector3 deltaChangingLane = laneChangeEndPos - laneChangeStartPos;
			deltaChangingLane.y = 0;
			float forwardDistance;
			float sidewaysDistance;
			if (direction == MovementDirection.Up || direction == MovementDirection.Down) {
				forwardDistance = Mathf.Abs(deltaChangingLane.z);
				sidewaysDistance = Mathf.Abs(deltaChangingLane.x);
				deltaChangingLane.z = 0;
			} else {
				forwardDistance = Mathf.Abs (deltaChangingLane.x);
				sidewaysDistance = Mathf.Abs(deltaChangingLane.z);
				deltaChangingLane.x = 0;
			}
			// Sideways speed is scaled so that both parts finish together: forward 1, sideways 0.5
			// and speed 0.5 give 0.25 sideways, so both distances are covered in 2 seconds.
			float sideWalkSpeed = sidewaysDistance * GetSpeed() / forwardDistance;
			Vector3 laneVector = sideWalkSpeed * (new Vector3(deltaChangingLane.x, 0, deltaChangingLane.z)).normalized;
			Vector3 directionVector = GetSpeed() * (new Vector3(direction.x, 0, direction.y)).normalized;
			Vector3 delta = (laneVector + directionVector) * Time.fixedDeltaTime;
			transform.Translate(delta.x, 0, delta.z, Space.World);
			Vector2 posvec = new Vector2(transform.position.x, transform.position.z);
			Vector2 tilevec = LevelScript.MapPointTo2DWorld(laneChangeEndPoint);
			float d = (posvec - tilevec).magnitude;
			if (d < 0.25f) {
				StopChangingLane();
			}
			return;
		} else if (moving) {
			Vector3 movementVector = new Vector3 (direction.x, 0, direction.y);
			Vector3 delta = movementVector * GetSpeed() * Time.fixedDeltaTime;
			Vector2 compensationOffset = Vector2.zero;
			// Each step removes up to 0.05 units of offset toward the tile center. An offset of
			// (0.12, 0) becomes 0.07, then 0.02, which is under 0.05 and is dropped.
			if (compensation != Vector2.zero) {
				compensationOffset = 0.05f * compensation.normalized;
				compensation -= compensationOffset;
				if (compensation.magnitude < 0.05f) {
					compensation = Vector2.zero;
				}
			}
			transform.Translate(delta.x - compensationOffset.x, 0, delta.z - compensationOffset.y, Space.World);
			// mapPoint stays put until ApproachToBorder has set exitingTile, even if the position
			// already maps to another tile.
			MapPoint p = LevelScript.WorldPointToMap(transform.position);
			if (p != mapPoint && exitingTile) {
				ChangeMapPosition(p);
			}
			// Only the distance along the heading counts: walking Up, the x parts are zeroed, so
			// dd is the z gap between walker and tile center.
			Vector2 pos = new Vector2(transform.position.x, transform.position.z);
			Vector2 tv = LevelScript.MapPointTo2DWorld(mapPoint);
			if (direction == MovementDirection.Up || direction == MovementDirection.Down) {
				pos.x = 0;
				tv.x = 0;
			} else {
				pos.y = 0;
				tv.y = 0;
			}
			Vector2 d = pos - tv;
			float dd = d.magnitude;
			// The thresholds go in order: center entered under 0.15, left at 0.15 or more, border
			// at 0.4 or more, once past the center.
			if (!inCenter && dd >= 0.4f && passedCenter) {
				ApproachToBorder();
			} else if (!inCenter && dd < 0.15f && !passedCenter) {
				EnterTileCenter();
			} else if (inCenter && dd >= 0.15f) {
				LeaveTileCenter ();
			}
		}
		if (turning) {
			// Quaternion.Lerp clamps t to 0..1; with turnDuration 0.1, the turn is halfway after
			// 0.05 seconds and ends on the first step at or past 0.1.
			float d = Time.time - turningStartTime;
			transform.rotation = Quaternion.Lerp (fromTurningRotation, toTurningRotation, d / turnDuration);
			if (d >= turnDuration) {
				turning = false;
			}
		}
	}

	public virtual float GetSpeed () {
		return speed;
	}
	
	/// <summary>
	/// Clears every tile phase flag so the phases start over in the new tile, and records where the
	/// walker entered it.
	/// </summary>
	private void ChangeMapPosition (MapPoint p) {
		exitingTile = false;
		inCenter = false;
		passedCenter = false;
		previousMapPoint = mapPoint;
		mapPoint = p;
		tileEnterPosition = transform.position;
		OnChangeMapPosition();
		if (evChangeMapPosition != null) {
			evChangeMapPosition(this);
		}
	}
	
	private void ApproachToBorder () {
		exitingTile = true;
		OnApproachedToBorder();
		if (evApproachedToBorder != null) {
			evApproachedToBorder(this);
		}
	}

	private void EnterTileCenter () {
		inCenter = true;
		OnEnterTileCenter();
		if (evEnterTileCenter != null) {
			evEnterTileCenter(this);
		}
	}

	private void LeaveTileCenter () {
		inCenter = false;
		passedCenter = true;
		OnLeaveTileCenter();
		if (evLeftTileCenter != null) {
			evLeftTileCenter(this);
		}
	}

	/// <summary>
	/// A step tagged StairwayStep starts a walk to the other end of its Stairway, unless a walk is
	/// already in progress or it is the blocked arrival step.
	/// </summary>
	public virtual void OnTriggerEnter (Collider other) {
		if (blockedStairwayCollider == other) {
			return;
		}
		if (other.gameObject.tag == "StairwayStep"  && !walkingStairway) {
			Stairway stairway = other.gameObject.GetComponentInParent<Stairway>();
			WalkStairway(stairway, other.gameObject.transform);
		}
	}

	public virtual void OnTriggerExit (Collider other) {
		if (blockedStairwayCollider == other) {
			blockedStairwayCollider = null;
		}
	}

	/// <summary>
	/// Entering at the upper step walks down to the lower one; any other step walks up. The
	/// target's collider is blocked so reaching it does not trigger a reverse walk. floorOffset
	/// keeps the walker's height above the entry step during the trip.
	/// </summary>
	private void WalkStairway (Stairway stairway, Transform step) {
		downstairs = false;
		walkingStairway = true;
		if (step == stairway.upperStep) {
			downstairs = true;
			destStairwayStep = stairway.lowerStep.transform.position;
			blockedStairwayCollider = stairway.lowerStep.gameObject.GetComponent<Collider>();
		} else {
			downstairs = false;
			destStairwayStep = stairway.upperStep.transform.position;
			blockedStairwayCollider = stairway.upperStep.gameObject.GetComponent<Collider>();
		}
		floorOffset = this.transform.position.y - step.position.y;
		if (evStartedWalkingStairway != null) {
			evStartedWalkingStairway(this, downstairs);
		}
	}

	/// <summary>
	/// The map point is recomputed from the world position, since the stair walk moved the walker
	/// without tile tracking.
	/// </summary>
	private void StopWalkingStairway () {
		walkingStairway = false;
		MapPoint p = LevelScript.WorldPointToMap(transform.position);
		ChangeMapPosition(p);
		if (evStoppedWalkingStairway != null) {
			evStoppedWalkingStairway(this, downstairs);
		}
	}

	/// <summary>
	/// Empty hooks for subclasses, each called just before its matching event is raised.
	/// </summary>
	public virtual void OnChangingLaneStart (MapPoint p) {}
	public virtual void OnChangingLaneEnd (MapPoint p) {}
	public virtual void OnChangeMapPosition () {}
	public virtual void OnChangeDirection (MovementDirection oldd, MovementDirection newd) {}
	protected virtual void OnEnterTileCenter () {}
	public virtual void OnLeaveTileCenter () {}
	public virtual void OnApproachedToBorder () {}
}
