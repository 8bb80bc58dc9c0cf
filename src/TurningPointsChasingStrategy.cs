using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Records where the prey turns and changes lanes, and makes the chaser do the same at the same
/// tile centres, in the same order.
/// </summary>
public class TurningPointsChasingStrategy : IChasingStrategy
{
	public enum ChaseEvent {
		TurnedLeft,
		TurnedRight,
		ChangedLane,
	}

	public struct ChaseEventPoint {
		public MapPoint point;
		public ChaseEvent chaseEvent;
		// The lane change target; unused for turns.
		public MapPoint chaseEventParam;

		public ChaseEventPoint(MapPoint point, ChaseEvent chaseEvent, MapPoint chaseEventParam) {
			this.point = point;
			this.chaseEvent = chaseEvent;
			this.chaseEventParam = chaseEventParam;
		}
	}

	public Queue<ChaseEventPoint> turningPoints = new Queue<ChaseEventPoint>();

	private WalkerScript chaser;
	private WalkerScript prey;
	// The direction the prey left the chaser's starting tile in.
	private MovementDirection startDirection;
	private bool started;

	public TurningPointsChasingStrategy(WalkerScript chaser, WalkerScript prey) {
		this.chaser = chaser;
		this.prey = prey;
		startDirection = prey.direction;
		prey.evChangeDirection += OnPreyChangedDirection;
		prey.evChangingLaneStart += OnPreyChangingLaneStart;
	}

	public WalkerScript GetPrey() {
		return prey;
	}

	/// <summary>
	/// The first start walks the chaser from its tile in the prey's starting direction; later
	/// starts resume it where it stopped.
	/// </summary>
	public void Start() {
		chaser.evEnterTileCenter -= OnChaserEnterTileCenter;
		chaser.evEnterTileCenter += OnChaserEnterTileCenter;
		if (started) {
			chaser.ResumeWalking();
			return;
		}
		started = true;
		chaser.WalkTo(startDirection);
		// MoveTo puts the chaser in its tile's centre without an enter event, so a turn the prey
		// made on that tile is done here.
		ApplyNextEvent();
	}

	public void Stop() {
		chaser.evEnterTileCenter -= OnChaserEnterTileCenter;
		chaser.StopWalking();
	}

	private void OnPreyChangedDirection(WalkerScript w, MovementDirection oldd, MovementDirection newd) {
		if (oldd == null || oldd == MovementDirection.None) {
			startDirection = newd;
			return;
		}
		if (newd == oldd.CCW90()) {
			turningPoints.Enqueue(new ChaseEventPoint(w.mapPoint, ChaseEvent.TurnedLeft, w.mapPoint));
		} else if (newd == oldd.CW90()) {
			turningPoints.Enqueue(new ChaseEventPoint(w.mapPoint, ChaseEvent.TurnedRight, w.mapPoint));
		}
	}

	private void OnPreyChangingLaneStart(WalkerScript w, MapPoint target) {
		turningPoints.Enqueue(new ChaseEventPoint(w.mapPoint, ChaseEvent.ChangedLane, target));
	}

	private void OnChaserEnterTileCenter(WalkerScript w) {
		ApplyNextEvent();
	}

	private void ApplyNextEvent() {
		if (turningPoints.Count == 0 || turningPoints.Peek().point != chaser.mapPoint) {
			return;
		}
		ChaseEventPoint ep = turningPoints.Dequeue();
		if (ep.chaseEvent == ChaseEvent.TurnedLeft) {
			chaser.TurnLeft(true);
		} else if (ep.chaseEvent == ChaseEvent.TurnedRight) {
			chaser.TurnRight(true);
		} else {
			chaser.ChangeLane(ep.chaseEventParam);
		}
	}
}
