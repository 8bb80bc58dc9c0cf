/// <summary>
/// Two runner modes numbered from one; a switch event pairs one with a position.
/// </summary>
public enum GameMode {
	IsometricRunner = 1,
	ClassicRunner = 2
}

public struct GameModeSwitchEvent {
	public MapPoint position;
	public GameMode mode;
}
