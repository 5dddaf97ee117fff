/// <summary>
/// Two pause states; Paused is explicitly 0 and NotPaused implicitly 1.
/// </summary>
public enum GameState {
	
	Paused = 0,
	NotPaused,
}
