/*
 * Monster behaviour built on a walker that moves over the level map. MonsterBase owns the shared
 * lifecycle: Awake hides the model and disables its collider, ShowBirth reveals it, Freeze
 * schedules Unfreeze half a second later, and Unfreeze restarts chasing unless the prey is a dead
 * Player. The size property sets both the scale and, through speedModifier, the speed. Monster
 * follows its prey along recorded turning points, keeps a set tile distance, jumps or slides
 * obstacles, grows on puddles and is knocked back by fireballs. MonsterBoss chases by shortest
 * path, speeds up after a delay and dies on its first fireball hit.
 */
using UnityEngine;
using System.Collections;

public abstract class MonsterBase : WalkerScript
{
	public GameObject smallModel;	// Model number 1 of the player, will be displayed for non-power up players
	public GameObject bigModel;		// Model number 2 of the player, will be displayed for power up players
		
	public Avatar smallModelAvatar; // Animation avatar 1
	public Avatar bigModelAvatar;	// Animation avatar 2
			
	public AudioClip[] fireballHitSounds; // Audio which will be player when the monster gets hit by a fireball

	public AnimatedTexture blinkingAnimatedTexture;
	public AnimatedTexture monsterFreezeAnimatedTexture;
	
	public GameObject unfreezeFXPrefab;
	public GameObject birthFXPrefab;
	public GameObject deathFXPrefab;

	/// <summary>
	/// Both lerpers are added as components in Awake, so they are null before it runs. The catching
	/// lerper drives the Animator float "catch".
	/// </summary>
	protected Lerper catchingBlendTreeLerper;
	protected Lerper resizingLerper;
	
	public abstract IChasingStrategy GetChasingStrategy();
	
	public virtual WalkerScript prey { get; set; }
	/// <summary>
	/// The base getter is always 1 and the setter discards the value, so an assignment only matters
	/// where a subclass overrides the setter.
	/// </summary>
	protected virtual float speedModifier { get { return 1; } set { } }

	/// <summary>
	/// Walker speed scaled by the modifier; for example, a Large boss gets 1.5 times its base
	/// speed.
	/// </summary>
	public override float GetSpeed() {
		return base.GetSpeed() * speedModifier;
	}
	
	MonsterSize _size;
	public MonsterSize size {
		get { return _size; }
		// Every assignment starts a resize lerp, even when the size is unchanged; a size other
		// than Normal or Large is stored without rescaling.
		set {
			_size = value;
			switch (_size) {
				case MonsterSize.Normal:
					ResizeTo (new Vector3 (1, 1, 1));
					break;
				case MonsterSize.Large:
					ResizeTo (new Vector3 (1.2f, 1.2f, 1.2f));
					break;
			}
		}
	}
	/// <summary>
	/// Lerps from the current local scale to newScale, passing 4 to the Lerper, and writes each
	/// value the callback delivers to localScale.
	/// </summary>
	void ResizeTo(Vector3 newScale, bool animated = false) {
		resizingLerper.Lerp(transform.localScale, newScale, 4, delegate(Vector3 scale, bool finished) {
			transform.localScale = scale;
		});
	}
	
	/// <summary>
	/// The Animator is disabled so the pose holds, and the collider is disabled until StartChasing
	/// turns it back on. Unfreeze is invoked by name, so a CancelInvoke on this component also
	/// cancels it.
	/// </summary>
	public void Freeze() {
		FindObjectOfType<GameUI.MonsterAppearanceWavesScript>().HideWaves();
		blinkingAnimatedTexture.StopAnimating();
		monsterFreezeAnimatedTexture.AnimateTexture();
		StopWalking();
		GetComponent<Animator>().enabled = false;
		Invoke ("Unfreeze", 0.5f);
		GetComponent<Collider>().enabled = false;
	}
	
	/// <summary>
	/// Resets the catch blend to 0 before the Animator is re-enabled. The unfreeze effect is
	/// parented at the monster's origin and destroyed after one particle duration. The
	/// AfterUnfreeze hook runs after size is reset to Normal but before the decision to chase.
	/// </summary>
	public void Unfreeze() {
		catchingBlendTreeLerper.Stop();
		GetComponent<Animator>().SetFloat("catch", 0);
		monsterFreezeAnimatedTexture.StopAnimating();
		monsterFreezeAnimatedTexture.RestoreMaterial();
		GameObject fx = Instantiate(unfreezeFXPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		fx.transform.SetParent(transform);
		fx.transform.localPosition = Vector3.zero;
		fx.GetComponent<ParticleSystem>().Play();
		Destroy(fx, fx.GetComponent<ParticleSystem>().duration);
		
		GetComponent<Animator>().enabled = true;
		size = MonsterSize.Normal;
		AfterUnfreeze();
		
		
		// Don't restart chasing in case the game is over
		Player preyPlayer = GetChasingStrategy().GetPrey() as Player;
		// A prey that is not a Player leaves preyPlayer null, and then chasing always restarts.
		if (preyPlayer == null || !preyPlayer.dead) {
			StartChasing();
		}
	}
	
	/// <summary>
	/// Only renderers are switched off, so the object stays active and Update, coroutines and
	/// invokes keep running.
	/// </summary>
	public void Hide() {
		Renderer[] rs = gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in rs) r.enabled = false;
	}
	
	public void Show() {
		Renderer[] rs = gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in rs) r.enabled = true;
	}
	
	public virtual void StartChasing() {
		GetComponent<Collider>().enabled = true;
		GetComponent<Animator>().SetTrigger("run");
		GetChasingStrategy().Start();
	}
	
	public virtual void StopChasing() {
		GetChasingStrategy().Stop();
	}
	
	/// <summary>
	/// In the non-instant path, the birth effect appears 0.5 above the monster and plays at 2.5
	/// times speed. Show and AfterBirth both fire 0.8 s later through named invokes.
	/// </summary>
	public void ShowBirth(bool instant = false) {
		size = MonsterSize.Normal;
		if (instant) {
			Show();
			AfterBirth();
			return;
		}
		GameObject fx = Instantiate(birthFXPrefab, transform.position + new Vector3(0, 0.5f, 0), birthFXPrefab.transform.rotation) as GameObject;
		fx.transform.parent = transform;
		foreach (ParticleSystem ps in fx.GetComponentsInChildren<ParticleSystem>()) {
			ps.playbackSpeed = 2.5f;
		}
		fx.GetComponent<ParticleSystem>().Play();
		Invoke("Show", 0.8f);
		Invoke("AfterBirth", 0.8f);
		Destroy(fx, fx.GetComponent<ParticleSystem>().duration);
	}
	
	/// <summary>
	/// _size is set on the field directly so no resize lerp starts. Subclass setup in AfterAwake
	/// can rely on both lerpers existing.
	/// </summary>
	public void Awake() {
		Hide();
		GetComponent<Collider>().enabled = false;
		catchingBlendTreeLerper = gameObject.AddComponent<Lerper>();
		resizingLerper = gameObject.AddComponent<Lerper>();
		_size = MonsterSize.Normal;
		speedModifier = 1;
		AfterAwake();
	}

	protected virtual void AfterUnfreeze() {}
	protected virtual void AfterAwake() {}
	protected virtual void AfterBirth() {}
	
	public virtual void Die(){
		Destroy(gameObject);
	}
}

public class Monster : MonsterBase, IFireballHitHandler {
	// modifire for speed of the monsters
	// speed_n_modifier applies to all monsters of this type
	
	// Float that base speed of monster 1 will be multiplied with, Modifier for 1 monster
	public float speed_1_modifier;
	
	// Float that base speed of monster 2 will be multiplied with, Modifier for 2 monster
	public float speed_2_modifier;
	
	public static System.Random rnd = new System.Random();

	/// <summary>
	/// Backing value that RestoreSpeedModifier raises toward MaxSpeedModifierValue.
	/// </summary>
	private float _speedModifier = 1;
	
	public float speedDamage = 0.6f;
	
	// how fast the speed comes back up (0.1 is normal)
	public float healingSpeed = 0.1f;
	
	public event System.Action<Monster> evMonsterBorn;
	
	/// <summary>
	/// The cap depends on the current size; any size other than Normal or Large gives 0.
	/// </summary>
	private float MaxSpeedModifierValue() {
		switch(size) {
			case MonsterSize.Normal: return speed_1_modifier;
			case MonsterSize.Large: return speed_2_modifier;
		}
		return 0;
	}
	
	protected override float speedModifier {
		get {
			return _speedModifier;
		}
		set {
			_speedModifier = value;
		}
	}
	
	/// <summary>
	/// MonsterBase.GetSpeed already applies speedModifier, so the factors multiply: base 10,
	/// modifier 0.8 and distance factor 1.1 give 8.8.
	/// </summary>
	public override float GetSpeed() {
		return base.GetSpeed() * distanceKeepingModifier;
	}
	
	protected override void AfterAwake() {
		base.AfterAwake();
		// The coroutine is started by name. Freeze calls StopWalking, whose override stops all
		// coroutines, so AfterUnfreeze has to start it again.
		StartCoroutine("RestoreSpeedModifier");
	}
	
	protected override void AfterUnfreeze() {
		base.AfterUnfreeze();
		StartCoroutine("RestoreSpeedModifier");
	}
	
	protected override void AfterBirth() {
		base.AfterBirth();
		if(evMonsterBorn != null) evMonsterBorn(this);
	}
	
	private float distanceKeepingModifier = 1;
	
	// Particle system for blood reaction to fireball hit
	public ParticleSystem fireballHitFX;
	
	// How far away the monster has to be from its prey in order to jump
	public float jumpTriggerDistance;
	
	// How far away the monster has to be from its prey in order to slide
	public float slideTriggerDistance;
	
	// The currently upcoming obstacle
	private Obstacle nextObstacle;
	
	// The last obstacle this monster has got
	private Obstacle lastObstacle;
	
	/// <summary>
	/// Compared with GetDistanceToPrey, which never returns more than 8.
	/// </summary>
	public int distanceToKeep;
	
	// Movement strategy of the monster
	private TurningPointsChasingStrategy strategy;
	
	/// <summary>
	/// Set by a fireball hit on a Large monster. While it holds, Update resumes movement once the
	/// prey is at least distanceToKeep tiles ahead.
	/// </summary>
	private bool waitingForDistance;
	
	public override IChasingStrategy GetChasingStrategy() {
		return strategy;
	}
	
	/// <summary>
	/// Each non-null prey gets a new turning-point strategy, and null clears it. A prey must
	/// therefore be set before chasing, stopping or unfreezing, since those calls go through the
	/// strategy.
	/// </summary>
	public override WalkerScript prey {
		get {
			return base.prey;
		}
		set {
			base.prey = value;
			if (prey == null) {
				strategy = null;
			}
			else {
				strategy = new TurningPointsChasingStrategy(this, value);
			}
		}
	}
	
	public override void StopChasing() {
		base.StopChasing();
		StopCoroutine("ChaseWithDelay");
	}
	
	public override void StopWalking() {
		base.StopWalking();
		StopAllCoroutines();
	}
	
	/// <summary>
	/// In the animated path, coroutines stop at once and the parameterless StopWalking is invoked
	/// 0.1 s later, so the "stop" animation starts before movement halts.
	/// </summary>
	public void StopWalking(bool animated) {
		if (!animated) {
			StopWalking();
			return;
		}
		StopAllCoroutines();
		Invoke("StopWalking", 0.1f);
		GetComponent<Animator>().SetTrigger("stop");
	}
	
	public override void OnChangingLaneStart(MapPoint p) {
		base.OnChangingLaneStart(p);
		GetComponent<Animator>().SetTrigger("change_lane");
	}
	
	// Finds the next obstacle that the monster can jump or slide under
	private Obstacle FindNextObstacle(int maxDistance) {
		int i = 0;
		MapPoint tmpMP = mapPoint;
		LevelScript level = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelScript>();
		while (i <= maxDistance) {
			MapPoint ntp = LevelScript.levelMap.GetNextWalkablePoint(tmpMP, direction);
			if (tmpMP == ntp) {
				return null; // Can't get any further
			}
			i ++;
			tmpMP = ntp;
			// The construction array is checked first, so empty tiles skip the scene lookup.
			if (LevelScript.levelMap.constructions[tmpMP.x, tmpMP.y, tmpMP.floor] == null) {
				continue;
			}
			Transform tmpCns = level.GetConstructionTransformAtPosition(tmpMP.x, tmpMP.y, tmpMP.floor);
			if (tmpCns == null) continue;
			Obstacle obstacle = tmpCns.gameObject.GetComponent<Obstacle>();
			if (obstacle == null) continue; // A construction but not an obstacle
			if (obstacle.GetDestructionMethod() == Obstacle.DestructionMethod.JumpOver
			|| obstacle.GetDestructionMethod() == Obstacle.DestructionMethod.SlideUnder) {
				return obstacle;
			}
		}
		return null;
	}
	
	protected override void OnEnterTileCenter() {
		base.OnEnterTileCenter();
		nextObstacle = FindNextObstacle(5);
		// Drops an obstacle that was already jumped or slid, so the same one cannot trigger twice.
		if (nextObstacle == lastObstacle) nextObstacle = null;
	}
	
	/// <summary>
	/// Order matters: resuming after a wait comes first, then obstacle moves, then the
	/// distance-keeping factor, which all use the same dtp.
	/// </summary>
	public void Update() {
		if (prey == null || (prey as Player).dead) return;
		if (!moving && !waitingForDistance) return;
		int dtp = GetDistanceToPrey();
		if (waitingForDistance && dtp >= distanceToKeep) {
			waitingForDistance = false;
			moving = true;
		}
		
		
		// Jump/slide if next obstable is close enough
		if (nextObstacle != null) {
			// Distances are measured in the XZ plane, so height differences are ignored.
			Vector2 cp = new Vector2(transform.position.x, transform.position.z);
			Vector2 op = new Vector2(nextObstacle.transform.position.x, nextObstacle.transform.position.z);
			if (nextObstacle.GetDestructionMethod() == Obstacle.DestructionMethod.JumpOver
			&& jumpTriggerDistance >= Vector2.Distance(cp, op)) {
				GetComponent<Animator>().SetTrigger("jump");
				lastObstacle = nextObstacle;
				nextObstacle = null;
			}
			else if (nextObstacle.GetDestructionMethod() == Obstacle.DestructionMethod.SlideUnder
			&& slideTriggerDistance >= Vector2.Distance(cp, op)) {
				GetComponent<Animator>().SetTrigger("slide");
				lastObstacle = nextObstacle;
				nextObstacle = null;
			}
		}
		
		// Reset every frame, so the factor applies only while its conditions hold. With
		// distanceToKeep 3: dtp 5 gives 1.1, dtp 2 gives 0.9 and dtp 3 gives 1.
		distanceKeepingModifier = 1;
		// If not below minimum distance speed up a bit
		if (!waitingForDistance && size == MonsterSize.Normal && speedModifier == MaxSpeedModifierValue()) {
			if (dtp > distanceToKeep) {
				distanceKeepingModifier = 1.1f;
			}
			// If too close slow down a bit
			else if (dtp < distanceToKeep) {
				distanceKeepingModifier = 0.9f;
			}
		}
	}
	
	/// <summary>
	/// Replays the strategy's turning points from this monster's tile and direction, counting steps
	/// until the prey's tile. Each point is used once and in order: a turn rotates the direction
	/// and a lane change jumps to the event's point before the step. The loop stops after 8 steps,
	/// so the result is 0 to 8.
	/// </summary>
	private int GetDistanceToPrey() {
		if (prey == null) return 0;
		int ret = 0;
		int tpi = 0;
		MapPoint ctmpMP = mapPoint;
		MovementDirection ctmpDirection = direction;
		TurningPointsChasingStrategy.ChaseEventPoint[] cep = strategy.turningPoints.ToArray();
		while (ctmpMP != prey.mapPoint && ret <= 7) {
			if (tpi < cep.Length) {
				TurningPointsChasingStrategy.ChaseEventPoint tep = cep[tpi];
				if (ctmpMP == tep.point) {
					tpi ++;
					if (tep.chaseEvent == TurningPointsChasingStrategy.ChaseEvent.TurnedLeft) {
						ctmpDirection = ctmpDirection.CCW90();
					}
					else if (tep.chaseEvent == TurningPointsChasingStrategy.ChaseEvent.TurnedRight) {
						ctmpDirection = ctmpDirection.CW90();
					}
					else if (tep.chaseEvent == TurningPointsChasingStrategy.ChaseEvent.ChangedLane) {
						ctmpMP = tep.chaseEventParam;
					}
				}
			}
			ctmpMP = ctmpMP.Next(ctmpDirection);
			ret ++;
		}
		return ret;
	}
	
	// Slightly increases speed from _speedModifier to its maximum value
	private IEnumerator RestoreSpeedModifier() {
		while (true) {
			yield return new WaitForSeconds(0.1f);
			if (speedModifier < MaxSpeedModifierValue()) {
				speedModifier += 0.1f*healingSpeed;
			}
			else {
				speedModifier = MaxSpeedModifierValue();
			}
		}
	}
	
	/// <summary>
	/// At Normal size, the dodge trigger is skipped while jumping, sliding or blending to or from
	/// them, and this branch always returns false.
	/// </summary>
	public bool DealWithFireballHit(Fireball fb) {
		if (size == MonsterSize.Normal) {
			Animator anim = GetComponent<Animator>();
			if (anim.IsInTransition(0)) {
				AnimatorTransitionInfo ati = anim.GetAnimatorTransitionInfo(0);
				if (ati.IsName("Running -> Jump")) return false;
				if (ati.IsName("Jump -> Running")) return false;
				if (ati.IsName("Running -> Slide")) return false;
				if (ati.IsName("Slide -> Running")) return false;
			}
			AnimatorStateInfo asi = anim.GetCurrentAnimatorStateInfo(0);
			if (asi.IsName("Jump") || asi.IsName("Slide")) return false;
			GetComponent<Animator>().SetTrigger("dodge");
			return false;
		}
		if (size == MonsterSize.Large) {
			// A Large monster shrinks, its speed drops to 1 and regrows toward the cap, and it
			// stops to wait until the prey is distanceToKeep away. The blood effect is stopped
			// first so it restarts from the beginning.
			size = MonsterSize.Normal;
			speedModifier = 1;
			moving = false;
			waitingForDistance = true;
			blinkingAnimatedTexture.StopAnimating();
			GetComponent<Animator>().SetTrigger("fireball_hit");
			catchingBlendTreeLerper.Stop();
			GetComponent<Animator>().SetFloat("catch", 0);
			FindObjectOfType<GameUI.MonsterAppearanceWavesScript>().HideWaves();
			if (fireballHitFX.isPlaying) fireballHitFX.Stop();
			fireballHitFX.Play();
		}
		if (speedModifier < 0) speedModifier = 0;
		return true;
	}
	
	/// <summary>
	/// Player contact triggers the grab animation. A puddle only has an effect at Normal size, so a
	/// second puddle while Large is ignored.
	/// </summary>
	public override void OnTriggerEnter(Collider other) {
		base.OnTriggerEnter(other);
		if (other.gameObject.tag == "Player") {
			GetComponent<Animator>().SetTrigger("grab");
		}
		else if (other.gameObject.tag == "Puddle" && size == MonsterSize.Normal) {
			size = MonsterSize.Large;
			FindObjectOfType<GameUI.MonsterAppearanceWavesScript>().ShowWaves();
			blinkingAnimatedTexture.AnimateTexture();
			// The catch blend moves from its current value toward 1, passing 3 to the Lerper; the
			// finishing call writes exactly 1.
			catchingBlendTreeLerper.Lerp(new Vector3(GetComponent<Animator>().GetFloat("catch"), 0, 0), new Vector3(1, 0, 0), 3, delegate(Vector3 value, bool finished) {
				if (finished) GetComponent<Animator>().SetFloat("catch", 1);
				else GetComponent<Animator>().SetFloat("catch", value.x);
			});
			Puddle p = other.gameObject.GetComponent<Puddle>();
			if (p != null) p.ShrinkAndDestory();
		}
	}
	
	/// <summary>
	/// The death effect is parented 0.45 above the monster, and the object is destroyed after one
	/// particle duration, which takes the effect with it.
	/// </summary>
	public override void Die() {
		Hide();
		GameObject fx = Instantiate(deathFXPrefab, Vector3.zero, deathFXPrefab.transform.rotation) as GameObject;
		fx.transform.parent = transform;
		fx.transform.localPosition = new Vector3(0, 0.45f, 0);
		fx.GetComponent<ParticleSystem>().Play();
		Destroy(gameObject, fx.GetComponent<ParticleSystem>().duration);
	}
}

public class MonsterBoss : MonsterBase, IFireballHitHandler {
	// Whether the boss is alive or not.
	// If he's killed he will be destroyed
	private bool dead;
	
	public float speedUpDelay;
	
	public bool visible {
		// Checks whether the renderer of the child named "polySurface17" is visible to a camera.
		get { return transform.Find("polySurface17").GetComponent<Renderer>().isVisible; }
	}
	
	/// <summary>
	/// Only the getter is overridden, so assignments reach the base no-op setter. The effective
	/// value follows size: 1.5 when Large, otherwise 1.
	/// </summary>
	protected override float speedModifier {
		get { return size != MonsterSize.Large ? 1 : 1.5f; }
	}
	
	private IChasingStrategy strategy;
	
	/// <summary>
	/// Created lazily on first call and kept afterwards, so later prey changes do not replace it.
	/// Throws if prey is still unset at that point.
	/// </summary>
	public override IChasingStrategy GetChasingStrategy() {
		if (strategy == null) {
			if (prey == null) throw new System.NullReferenceException("PREY IS NULL");
			strategy = new ShortestPathChasingStrategy(this, prey, LevelScript.levelMap);
		}
		return strategy;
	}
	
	public override void StartChasing() {
		base.StartChasing();
		Invoke("SpeedUp", speedUpDelay);
	}
	
	/// <summary>
	/// CancelInvoke stops every pending named invoke on this component: SpeedUp, and also Show,
	/// AfterBirth and Unfreeze.
	/// </summary>
	public override void StopChasing() {
		base.StopChasing();
		CancelInvoke();
	}
	
	/// <summary>
	/// Making the boss Large scales it to 1.2 and, through the getter, raises its speed modifier to
	/// 1.5.
	/// </summary>
	private void SpeedUp() {
		size = MonsterSize.Large;
		speedModifier = 1.5f;
		catchingBlendTreeLerper.Lerp(new Vector3(GetComponent<Animator>().GetFloat("catch"), 0, 0), new Vector3(1, 0, 0), 3, delegate(Vector3 value, bool finished) {
			if (finished) GetComponent<Animator>().SetFloat("catch", 1);
			else GetComponent<Animator>().SetFloat("catch", value.x);
		});
	}
	
	/// <summary>
	/// Unfreeze has already reset size to Normal, so the speed is 1 until the delayed SpeedUp runs.
	/// </summary>
	protected override void AfterUnfreeze() {
		speedModifier = 1;
		Invoke("SpeedUp", speedUpDelay);
	}
	
	/// <summary>
	/// Returns true in both cases. If the prey is a dead Player nothing changes; otherwise the boss
	/// loses its collider, raises the passed-away event and is destroyed in LateUpdate.
	/// </summary>
	public bool DealWithFireballHit(Fireball fb) {
		Player preyPlayer = strategy.GetPrey() as Player;
		if (preyPlayer != null && preyPlayer.dead) {
			// FB KILL
			return true;
		}
		GetComponent<Collider>().enabled = false;
		if (evMonsterBossPassedAway != null) {
			evMonsterBossPassedAway(this);
		}
		dead = true;
		return true;
	}
	
	/// <summary>
	/// Destruction runs after the event handlers, late in the frame.
	/// </summary>
	private void LateUpdate() {
		// Commit suicide
		if (dead) {
			DestroyObject(gameObject);
		}
	}
	
	public event System.Action<MonsterBoss> evMonsterBossPassedAway;
	public event System.Action<MonsterBoss> evMonsterBossBorn;
	protected override void AfterBirth() {
		base.AfterBirth();
		if (evMonsterBossBorn != null) {
			evMonsterBossBorn(this);
		}
	}
}
