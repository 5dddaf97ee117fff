/// <summary>
/// Target platforms, each pinned to an explicit integer from 0 to 4.
/// </summary>
public enum BuildPlatform
{
	StandaloneWindows = 0,
	StandaloneOSXIntel = 1,
	WebPlayer = 2,
	iPhone = 3,
	Android = 4,
}
