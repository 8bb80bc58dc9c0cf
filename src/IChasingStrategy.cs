/*
 * Contract with start and stop calls and a method returning the prey WalkerScript.
 */
using UnityEngine;

public interface IChasingStrategy
{
	WalkerScript GetPrey ();
	void Start ();
	void Stop ();
}
