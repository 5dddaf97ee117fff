/// <summary>
/// Holds fixed static build values: a build name, a BuildMode, a revision number and oaDate.
/// </summary>
public class GeneratedBuild  {
	public static string buildName = "android";
	public static BuildMode type = BuildMode.release;
	public static int svnRevision = 44607;
	public static double oaDate = 41218.612346;
}
