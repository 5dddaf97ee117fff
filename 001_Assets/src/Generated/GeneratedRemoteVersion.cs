/// <summary>
/// Holds two static values: an integer version and the unityVersion string.
/// </summary>
public class GeneratedRemoteVersion {	
	public static int version = 1;
	public static string unityVersion = "3.5.6f4";
}
