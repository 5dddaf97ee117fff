/// <summary>
/// Build modes with explicit stored values: final 0, release 1, debug 2.
/// </summary>
public enum BuildMode 
{
	final = 0,
	release = 1,
	debug = 2,
}
