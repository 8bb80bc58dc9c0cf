/*
 * An obstacle cleared by sliding under it: break-through hits return true, fireball hits false.
 */
using UnityEngine;

public class Arch : Obstacle {

	public override bool DealWithBreakThroughHit () {
		return true;
	}
	
	
	public override bool DealWithFireballHit (Fireball fb) {
		return false;
	}
	
	public override DestructionMethod GetDestructionMethod () {
		return DestructionMethod.SlideUnder;
	}
}
