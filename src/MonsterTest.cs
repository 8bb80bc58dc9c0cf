/*
 * Calls ShowBirth(true) on the assigned monster when the scene starts.
 */
using UnityEngine;

public class MonsterTest : MonoBehaviour {

	public Monster monster;

	void Start () {
		monster.ShowBirth (true);
	}
}
