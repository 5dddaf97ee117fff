/// <summary>
/// Bundle kinds Level, Assets and Music, pinned to values 0, 1 and 2.
/// </summary>
public enum BundleType
{
	Level = 0,
	Assets = 1,
	Music = 2,	
}
