using UnityEngine;

/// <summary>
/// Lets an object handle a Fireball hit and return a bool result.
/// </summary>
public interface IFireballHitHandler
{
	bool DealWithFireballHit(Fireball fb);
}
