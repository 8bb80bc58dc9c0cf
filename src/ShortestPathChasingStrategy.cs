using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Walks the chaser toward the prey along the level's shortest path, planned again at each tile
/// centre.
/// </summary>
public class ShortestPathChasingStrategy : IChasingStrategy
{
	private WalkerScript chaser;
	private WalkerScript prey;
	private LevelMap map;

	public ShortestPathChasingStrategy(WalkerScript chaser, WalkerScript prey, LevelMap map) {
		this.chaser = chaser;
		this.prey = prey;
		this.map = map;
	}

	public WalkerScript GetPrey() {
		return prey;
	}

	/// <summary>
	/// Stopped between two centres, the chaser just resumes; its next centre plans again.
	/// </summary>
	public void Start() {
		chaser.evEnterTileCenter -= OnChaserEnterTileCenter;
		chaser.evEnterTileCenter += OnChaserEnterTileCenter;
		if (chaser.inCenter || chaser.direction == null || chaser.direction == MovementDirection.None) {
			Replan();
		} else {
			chaser.ResumeWalking();
		}
	}

	public void Stop() {
		chaser.evEnterTileCenter -= OnChaserEnterTileCenter;
		chaser.StopWalking();
	}

	private void OnChaserEnterTileCenter(WalkerScript w) {
		Replan();
	}

	private void Replan() {
		List<MapPoint> path = map.ShortestPath(chaser.mapPoint, prey.mapPoint);
		if (path == null) {
			// Same tile as the prey, or no way to it: keep going as before.
			if (!chaser.IsWalking() && chaser.direction != null && chaser.direction != MovementDirection.None) {
				chaser.ResumeWalking();
			}
			return;
		}
		// path[0] is the chaser's own tile and the prey's tile is not in the list.
		MapPoint next = path.Count > 1 ? path[1] : prey.mapPoint;
		MovementDirection d = MovementDirection.DirectionBetweenPoints(chaser.mapPoint, next);
		if (!chaser.IsWalking() || chaser.direction == null || d == chaser.direction.opposite()) {
			chaser.WalkTo(d);
		} else if (d == chaser.direction.CCW90()) {
			chaser.TurnLeft(true);
		} else if (d == chaser.direction.CW90()) {
			chaser.TurnRight(true);
		}
	}
}
