/// <summary>
/// Level phases, each pinned to an explicit value from 0 to 4.
/// </summary>
public enum LevelState {
	
	Running = 0,
	Complete = 1,
	
	Countdown = 2,
	PreCountdown = 3,
	Tutorial = 4,
}
