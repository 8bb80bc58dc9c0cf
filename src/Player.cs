using UnityEngine;

/// <summary>
/// The hero: runs along the tiles, turns on swipes (at once near a tile center, otherwise at the
/// next center where the turn is possible), jumps, slides, breaks through, changes lanes, shoots
/// and uses the equipped boosts. Each failure is raised once; after it the hero is dead and stops.
/// </summary>
public class Player : WalkerScript {

	public GameObject fireballPrefab;
	// How long a jump, slide or break-through lasts; an obstacle touched meanwhile is passed when
	// its destruction method matches the action.
	public float actionDuration = 0.6f;

	public bool dead {
		get; private set;
	}

	private MovementDirection pendingDirection = MovementDirection.None;
	private Obstacle.DestructionMethod action = Obstacle.DestructionMethod.None;
	private float actionEndTime;

	public event System.Action<Player> evPlayerBorn;
	public event System.Action<Player, GameObject> evPlayerPassingTotem;
	public event System.Action<Player, GameObject> evPlayerGatheredCoin;
	public event System.Action<Player> evPlayerReachedExit;
	public event System.Action<Player, MapPoint, MovementDirection> evPlayerFellOffTheFloor;
	public event System.Action<Player, MapPoint, MovementDirection, Obstacle> evPlayerStuckInTrash;
	public event System.Action<Player, MapPoint, MovementDirection> evPlayerCaughtByMonster;
	public event System.Action<Player, MovementDirection> evPlayerChangedPendingDirection;
	public event System.Action<Player, Boost, bool> evPlayerAppliedBoost;
	public event System.Action<Player> evPlayerStartedSlidingDown;
	public event System.Action<Player> evPlayerStoppedSlidingDown;

	/// <summary>
	/// The hero stays hidden until ShowBirth.
	/// </summary>
	public void Awake () {
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			r.enabled = false;
		}
	}

	/// <summary>
	/// Invoked by name from LevelScript.
	/// </summary>
	public void ShowBirth () {
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			r.enabled = true;
		}
		if (evPlayerBorn != null) {
			evPlayerBorn(this);
		}
	}

	public void Update () {
		if (action != Obstacle.DestructionMethod.None && Time.time >= actionEndTime) {
			EndAction();
		}
	}

	// Turning

	public void TryTurnLeft () {
		TryTurn(direction.CCW90());
	}

	public void TryTurnRight () {
		TryTurn(direction.CW90());
	}

	private void TryTurn (MovementDirection d) {
		if (dead) {
			return;
		}
		if (inCenter && !changingLane && CanWalk(mapPoint, d)) {
			Turn(d);
		} else {
			SetPendingDirection(d);
		}
	}

	private bool CanWalk (MapPoint p, MovementDirection d) {
		return LevelScript.levelMap.IsWalkablePoint(p.Next(d));
	}

	private void Turn (MovementDirection d) {
		if (d == direction.CCW90()) {
			TurnLeft(true);
		} else {
			TurnRight(true);
		}
	}

	private void SetPendingDirection (MovementDirection d) {
		if (pendingDirection == d) {
			return;
		}
		pendingDirection = d;
		if (evPlayerChangedPendingDirection != null) {
			evPlayerChangedPendingDirection(this, d);
		}
	}

	/// <summary>
	/// Any new heading drops the pending turn.
	/// </summary>
	public override void OnChangeDirection (MovementDirection oldd, MovementDirection newd) {
		base.OnChangeDirection(oldd, newd);
		SetPendingDirection(MovementDirection.None);
	}

	protected override void OnEnterTileCenter () {
		base.OnEnterTileCenter();
		if (dead) {
			return;
		}
		if (LevelScript.levelMap.GetConstruction(mapPoint, ConstructionObject.Exit) != null) {
			if (evPlayerReachedExit != null) {
				evPlayerReachedExit(this);
			}
			return;
		}
		if (pendingDirection != MovementDirection.None && CanWalk(mapPoint, pendingDirection)) {
			Turn(pendingDirection);
		}
	}

	/// <summary>
	/// Reaching the border of a tile with no floor ahead is a fall into that cell, so the hero never
	/// takes a map position without floor; the Shaman instead puts him back on the tile's center,
	/// turned to a side he can walk on (the pending one first).
	/// </summary>
	public override void OnApproachedToBorder () {
		base.OnApproachedToBorder();
		if (dead || CanWalk(mapPoint, direction)) {
			return;
		}
		MovementDirection left = direction.CCW90();
		MovementDirection right = direction.CW90();
		MovementDirection rescue = null;
		if (pendingDirection == right && CanWalk(mapPoint, right)) {
			rescue = right;
		} else if (CanWalk(mapPoint, left)) {
			rescue = left;
		} else if (CanWalk(mapPoint, right)) {
			rescue = right;
		}
		if (rescue != null && UseBoost(Boost.Type.Shaman)) {
			MoveTo(mapPoint);
			Turn(rescue);
			return;
		}
		Fail("fall");
		if (evPlayerFellOffTheFloor != null) {
			evPlayerFellOffTheFloor(this, mapPoint.Next(direction), direction);
		}
	}

	// Actions

	public void Jump () {
		StartAction(Obstacle.DestructionMethod.JumpOver, "jump");
	}

	public void SlideDown () {
		StartAction(Obstacle.DestructionMethod.SlideUnder, "slide");
	}

	public void BreakThrough () {
		StartAction(Obstacle.DestructionMethod.BreakThrough, "break_through");
	}

	private void StartAction (Obstacle.DestructionMethod a, string trigger) {
		if (dead) {
			return;
		}
		EndAction();
		action = a;
		actionEndTime = Time.time + actionDuration;
		GetComponent<Animator>().SetTrigger(trigger);
		if (action == Obstacle.DestructionMethod.SlideUnder && evPlayerStartedSlidingDown != null) {
			evPlayerStartedSlidingDown(this);
		}
	}

	private void EndAction () {
		Obstacle.DestructionMethod old = action;
		action = Obstacle.DestructionMethod.None;
		if (old == Obstacle.DestructionMethod.SlideUnder && evPlayerStoppedSlidingDown != null) {
			evPlayerStoppedSlidingDown(this);
		}
	}

	// Lanes (classic mode)

	public void TryChangeLaneLeft () {
		TryChangeLane(direction.CCW90(), Lane.Left);
	}

	public void TryChangeLaneRight () {
		TryChangeLane(direction.CW90(), Lane.Right);
	}

	/// <summary>
	/// The target is the neighbour across the heading of the tile ahead, so the walker moves
	/// forward while it changes lanes.
	/// </summary>
	private void TryChangeLane (MovementDirection side, Lane outermost) {
		if (dead || !moving || changingLane || lane == outermost) {
			return;
		}
		MapPoint p = mapPoint.Next(direction).Next(side);
		if (LevelScript.levelMap.IsWalkablePoint(p) && LevelScript.levelMap.HaveSameLane(mapPoint, p)) {
			ChangeLane(p);
		}
	}

	// Gun and boosts

	/// <summary>
	/// Asks the Fire boost, so each call may roll its chance anew.
	/// </summary>
	public bool IsGunLoaded () {
		return BoostActs(Boost.Type.Fire);
	}

	/// <summary>
	/// The caller has checked IsGunLoaded, unless force (boss levels), which shoots without the
	/// boost.
	/// </summary>
	public void ShootForward (bool force = false) {
		if (dead) {
			return;
		}
		if (!force) {
			RaiseAppliedBoost(Boost.Type.Fire);
		}
		Shoot(direction, false);
	}

	/// <summary>
	/// Backward fireballs hit only monsters.
	/// </summary>
	public void ShootBackward () {
		if (dead) {
			return;
		}
		Shoot(direction.opposite(), true);
	}

	private void Shoot (MovementDirection d, bool backward) {
		Vector3 position = transform.position + new Vector3(0, fireballPrefab.transform.position.y, 0);
		GameObject o = Instantiate(fireballPrefab, position, Quaternion.identity) as GameObject;
		Fireball fb = o.GetComponent<Fireball>();
		fb.direction = d;
		fb.backward = backward;
		GetComponent<Animator>().SetTrigger("shoot");
	}

	private bool BoostActs (Boost.Type type) {
		return GameSettings.settings.elixirLevel > 0 || InventoryScript.instance.BoostEquippedAndWillTrigger(type);
	}

	private bool UseBoost (Boost.Type type) {
		if (!BoostActs(type)) {
			return false;
		}
		RaiseAppliedBoost(type);
		return true;
	}

	private void RaiseAppliedBoost (Boost.Type type) {
		if (evPlayerAppliedBoost != null) {
			evPlayerAppliedBoost(this, InventoryScript.instance.GetBoost(type), false);
		}
	}

	// Elixir

	public bool HasUnusedElixir () {
		return GameSettings.settings.elixirs > 0 && GameSettings.settings.elixirLevel == 0;
	}

	/// <summary>
	/// While elixirLevel is set (until the next level start) every boost acts.
	/// </summary>
	public void DrinkElixir () {
		GameSettings.settings.elixirs -= 1;
		GameSettings.settings.elixirLevel = 1;
		if (evPlayerAppliedBoost != null) {
			evPlayerAppliedBoost(this, null, true);
		}
	}

	// Touches

	public override void OnTriggerEnter (Collider other) {
		base.OnTriggerEnter(other);
		if (dead) {
			return;
		}
		if (other.gameObject.tag == "Coin") {
			// A gathered coin flies away; it must not count twice.
			other.enabled = false;
			if (evPlayerGatheredCoin != null) {
				evPlayerGatheredCoin(this, other.gameObject);
			}
			return;
		}
		TotemScript totem = other.GetComponentInParent<TotemScript>();
		if (totem != null) {
			if (evPlayerPassingTotem != null) {
				evPlayerPassingTotem(this, totem.gameObject);
			}
			return;
		}
		MonsterBase monster = other.GetComponentInParent<MonsterBase>();
		if (monster != null) {
			// A monster put on his very spot with him (after a magic platform ride) has not
			// caught up with him; only one running into him does.
			if (Vector3.Distance(monster.transform.position, transform.position) < 0.1f) {
				return;
			}
			if (UseBoost(Boost.Type.Ice)) {
				monster.Freeze();
				return;
			}
			Fail("caught");
			if (evPlayerCaughtByMonster != null) {
				evPlayerCaughtByMonster(this, mapPoint, direction);
			}
			return;
		}
		Obstacle obstacle = other.GetComponentInParent<Obstacle>();
		if (obstacle != null) {
			HitObstacle(obstacle);
		}
	}

	/// <summary>
	/// The matching action passes; break-through also needs the obstacle to give way. Without the
	/// action, the Coal boost may break through an obstacle that break-through destroys; otherwise
	/// the hero is stuck.
	/// </summary>
	private void HitObstacle (Obstacle obstacle) {
		Obstacle.DestructionMethod dm = obstacle.GetDestructionMethod();
		if (dm != Obstacle.DestructionMethod.None && dm == action) {
			if (dm != Obstacle.DestructionMethod.BreakThrough || obstacle.DealWithBreakThroughHit()) {
				return;
			}
		} else if (dm == Obstacle.DestructionMethod.BreakThrough && BoostActs(Boost.Type.Coal) && obstacle.DealWithBreakThroughHit()) {
			RaiseAppliedBoost(Boost.Type.Coal);
			return;
		}
		Fail("stuck");
		if (evPlayerStuckInTrash != null) {
			evPlayerStuckInTrash(this, mapPoint, direction, obstacle);
		}
	}

	private void Fail (string trigger) {
		dead = true;
		StopWalking();
		EndAction();
		GetComponent<Animator>().SetTrigger(trigger);
	}
}
