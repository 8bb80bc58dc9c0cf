using UnityEngine;
using Xunit;

public class BootTests : GameTest {
	[Fact]
	public void BootReachesPreloader() {
		Open("Bootstrap");
		Assert.True(RunUntil(() => GameObject.FindObjectOfType<GameModeSelectionSceneScript>() != null, 10));
	}
}
