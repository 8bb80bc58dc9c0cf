/*
 * Serializable per-level progress: savepoints, coin count, a random subset of coin positions and
 * tutorial-event blocking flags indexed by event type.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LevelPrefs {
	
	public List<Savepoint> activeSavepoints;
	public Savepoint spawnSavepoint;
	public int totalNumberOfGatheredCoins;
	public List<MapPoint> savedAvailableCoinPlaceholders;
	
	public bool[] blockedTutorialEvents;
	
	public void BlockTutorialEvent(TutorialEventType ttype)
	{
		FixBlockedEvents((int)ttype);
		blockedTutorialEvents[(int)ttype] = true;
	}
	
	public void UnblockTutorialEvent(TutorialEventType ttype)
	{
		FixBlockedEvents((int)ttype);
		blockedTutorialEvents[(int)ttype] = false;
	}
	
	public bool TutorialEventBlocked(TutorialEventType ttype)
	{
		FixBlockedEvents((int)ttype);
		return blockedTutorialEvents[(int)ttype];
	}
	
	/// <summary>
	/// Grows the flag array to idx + 1, copying old flags and leaving new ones false; length 2 and
	/// idx 4 give length 5. It expects the array to be non-null.
	/// </summary>
	private void FixBlockedEvents(int idx)
	{
		int minimumEventsCount = idx+1;
		if(blockedTutorialEvents.Length >= minimumEventsCount)
			return;
		
		bool[] newEvents = new bool[minimumEventsCount];
		for(int i=0;i<blockedTutorialEvents.Length;i++)
			newEvents[i] = blockedTutorialEvents[i];
		blockedTutorialEvents = newEvents;
	}
	
	/// <summary>
	/// Collects every coin cell in the map, scanning floors, then rows, then columns, and keeps at
	/// most maxAvailableCount of them.
	/// </summary>
	public void GenerateAvailableCoinPlaceholders(LevelMap map, int maxAvailableCount)
	{
		List<MapPoint> placeholders = new List<MapPoint>();
		
		for(int z=0;z<map.size.floors;z++)
			for(int y=0;y<map.size.height;y++)
				for(int x=0;x<map.size.width;x++)
				{
					Construction c = map.constructions[x,y,z];
					if(c == null || c.type != ConstructionObject.Coin)
						continue;
					
					placeholders.Add(new MapPoint(x,y,z));
				}
		
		// When there are few enough coins, all are kept in scan order and nothing is shuffled.
		if(placeholders.Count<=maxAvailableCount)
		{
			savedAvailableCoinPlaceholders = placeholders;
			return;
		}
		
		// Random items
		
		int n = placeholders.Count;  
		System.Random rng=new System.Random();
		// Fisher-Yates shuffle: each position n from the end swaps with a random index from 0 to
		// n, so every ordering is equally likely.
		while (n > 1)
		{
			n--;
			int k = rng.Next(n + 1);
			MapPoint value = placeholders[k];
			placeholders[k] = placeholders[n];
			placeholders[n] = value;
		}
		
		// Taking the first maxAvailableCount items of the shuffled list picks a uniform random
		// subset; with 10 coins and a limit of 3, three random coins remain.
		savedAvailableCoinPlaceholders = placeholders.GetRange(0, maxAvailableCount);
	}
}
