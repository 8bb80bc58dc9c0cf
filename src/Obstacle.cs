using UnityEngine;

public abstract class Obstacle : MapObject, IFireballHitHandler {

	public enum DestructionMethod {
		None,
		Shoot,
		BreakThrough,
		JumpOver,
		SlideUnder,
	}
	
	// Has to return true once, when the obstacle is hit
	// If it returns false then the fireball will
	// stop here
	public abstract bool DealWithFireballHit(Fireball fb);
	
	// Returns how this obstacle has to be destroyed
	public abstract DestructionMethod GetDestructionMethod();
	
	public abstract bool DealWithBreakThroughHit();
	
}
