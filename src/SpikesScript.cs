using UnityEngine;

/// <summary>
/// Spikes can only be jumped over: fireballs fly over them and nothing breaks them.
/// </summary>
public class SpikesScript : Obstacle {

	public override DestructionMethod GetDestructionMethod () {
		return DestructionMethod.JumpOver;
	}

	public override bool DealWithFireballHit (Fireball fb) {
		return false;
	}

	public override bool DealWithBreakThroughHit () {
		return false;
	}
}
