/*
 * Classifies the running device for graphics and layout choices. It keeps a saved high-end/low-end
 * graphics override, checks for fixed screen sizes, and makes a cached guess of phone versus
 * tablet. CheckGraphicsOverride loads the override once into shared statics before
 * IsLowEndGraphicsDevice reads them. ToggleQualityLevel flips that state, saves it and reapplies
 * the shader LOD through the singleton. The virtual defaults report high end, not low memory, and
 * set no LOD cap.
 */
using UnityEngine;

public class SystemIdentifier : MonoBehaviour
{
#region Singleton
	static public SystemIdentifier instance
	{
		get { return Singleton<SystemIdentifier>.instance; }
	}
#endregion
	
	/// <summary>
	/// Static, so every instance shares the override state; it is only valid after
	/// CheckGraphicsOverride has run.
	/// </summary>
	protected static bool graphicsOverrideSet;
	protected static bool graphicsOverrideToHighEnd;
	protected static bool hasCheckedGraphicsOverride = false;
	
	public static void ToggleQualityLevel()
	{
		CheckGraphicsOverride();
		// Inverts the current state: with no saved override IsLowEndGraphicsDevice returns false,
		// so the first toggle stores 0 and forces low end.
		bool toHighEnd = instance.IsLowEndGraphicsDevice();
		
		PlayerPrefs.SetInt("HIGH_END_GRAPHICS_OVERRIDE", toHighEnd ? 1 : 0);
		// The statics are set directly because CheckGraphicsOverride never rereads PlayerPrefs
		// after its first call.
		graphicsOverrideSet = true;
		graphicsOverrideToHighEnd = toHighEnd;
		
		instance.SetupShaderLOD();
	}
	
	protected static void CheckGraphicsOverride()
	{
		if (!hasCheckedGraphicsOverride)
		{
			hasCheckedGraphicsOverride = true;
			// -1 means nothing saved; 1 means high end, and any other stored value counts as set
			// but low end.
			int graphicsOverride = PlayerPrefs.GetInt("HIGH_END_GRAPHICS_OVERRIDE", -1);
			graphicsOverrideSet = graphicsOverride != -1;
			graphicsOverrideToHighEnd = graphicsOverride == 1;
		}
	}
	
	public virtual void LogSystemInfo()
	{
		GeneratedPlugin.DebugLog(
			"SystemInfo.deviceModel " + SystemInfo.deviceModel
			+ "\nSystemInfo.deviceName " + SystemInfo.deviceName
			+ "\nSystemInfo.deviceUniqueIdentifier " + SystemInfo.deviceUniqueIdentifier
			+ "\nSystemInfo.deviceUniqueIdentifier " + SystemInfo.deviceUniqueIdentifier
			+ "\nSystemInfo.graphicsDeviceID " + SystemInfo.graphicsDeviceID
			+ "\nSystemInfo.graphicsDeviceName " + SystemInfo.graphicsDeviceName
			+ "\nSystemInfo.graphicsDeviceVendor " + SystemInfo.graphicsDeviceVendor
			+ "\nSystemInfo.graphicsDeviceVendorID " + SystemInfo.graphicsDeviceVendorID
			+ "\nSystemInfo.graphicsDeviceVersion " + SystemInfo.graphicsDeviceVersion
			+ "\nSystemInfo.graphicsMemorySize " + SystemInfo.graphicsMemorySize
			+ "\nSystemInfo.graphicsPixelFillrate " + SystemInfo.graphicsPixelFillrate
			+ "\nSystemInfo.graphicsShaderLevel " + SystemInfo.graphicsShaderLevel
			+ "\nSystemInfo.operatingSystem " + SystemInfo.operatingSystem
			+ "\nSystemInfo.processorCount " + SystemInfo.processorCount
			+ "\nSystemInfo.processorType " + SystemInfo.processorType
			+ "\nSystemInfo.supportsImageEffects " + SystemInfo.supportsImageEffects
			+ "\nSystemInfo.supportsRenderTextures " + SystemInfo.supportsRenderTextures
			+ "\nSystemInfo.supportsShadows " + SystemInfo.supportsShadows
			+ "\nSystemInfo.supportsVertexPrograms " + SystemInfo.supportsVertexPrograms
			+ "\nSystemInfo.systemMemorySize " + SystemInfo.systemMemorySize
			+ "\nScreen.width " + Screen.width
			+ "\nScreen.height " + Screen.height
			+ "\nApplication.internetReachability " + Application.internetReachability
			+ "\n");
	}
	
	public virtual bool IsLowEndGraphicsDevice()
	{
		CheckGraphicsOverride();
		// A device is low end only when an override exists and is not high end; without one every
		// device counts as high end.
		return graphicsOverrideSet && !graphicsOverrideToHighEnd;
	}
	
	public virtual void SetupShaderLOD()
	{
		Shader.globalMaximumLOD = int.MaxValue;		// no max LOD, that's what it is in the default settings.
	}

	public virtual bool IsLowMemoryDevice()
	{
		return false;
	}
	
	public bool IsIpadResolution()
	{
		float width = Screen.width;
		float height = Screen.height;
		
		// The main camera's pixel size wins when a main camera exists; otherwise the screen size
		// is used.
		if (Camera.mainCamera != null)
		{
			width = Camera.mainCamera.pixelWidth;
			height = Camera.mainCamera.pixelHeight;
		}

		// Exact landscape match only, so a portrait 768x1024 returns false.
		if (width == 1024 && height == 768)
			return true;
		
		return false;
	}

	public bool IsRetinaResolution()
	{
		float width = Screen.width;
		float height = Screen.height;

		if (Camera.mainCamera != null)
		{
			width = Camera.mainCamera.pixelWidth;
			height = Camera.mainCamera.pixelHeight;
		}

		if (width == 960 && height == 640)
			return true;
		
		return false;
	}
	
	public bool Is3GSResolution()
	{
		float width = Screen.width;
		float height = Screen.height;

		if (Camera.mainCamera != null)
		{
			width = Camera.mainCamera.pixelWidth;
			height = Camera.mainCamera.pixelHeight;
		}

		if (width == 480 && height == 320)
			return true;
		
		return false;
	}
	
	private bool haveDeterminedPhoneGuess = false;
	private bool isPhoneBestGuess = false;
	public bool IsPhoneBestGuess()
	{
		// The guess is computed on the first call and reused, so later screen changes do not alter
		// it.
		if (!haveDeterminedPhoneGuess)
		{
			isPhoneBestGuess = DeterminePhoneBestGuess();
			haveDeterminedPhoneGuess = true;
		}
		
		return isPhoneBestGuess;
	}
	
	public bool DeterminePhoneBestGuess()
	{
		// Any screen under 500 pixels tall counts as a phone, on every platform.
		if (Screen.height < 500)
			return true;
			
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// happy days... use the other things
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaClass displayMetricsClass = new AndroidJavaClass("android.util.DisplayMetrics"))
			using (AndroidJavaObject displayMetricsObject = new AndroidJavaObject("android.util.DisplayMetrics"))
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject windowManager = activity.Call<AndroidJavaObject>("getWindowManager"))
			using (AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
			{
				// Fills the DisplayMetrics object from the default display so its xdpi and ydpi
				// fields can be read.
				display.Call("getMetrics", displayMetricsObject);
				
				float xDPI = displayMetricsObject.Get<float>("xdpi");
				float yDPI = displayMetricsObject.Get<float>("ydpi");
			
				// >4in is a tablet.
				float smallestDPI = xDPI;
				if (yDPI < xDPI)
				{
					smallestDPI = yDPI;
				}
			
				// Using the smaller DPI gives the larger size estimate; for example, a height of
				// 1280 at 320 DPI is 4 inches, which is not under 4, so it counts as a tablet,
				// while 1280 at 400 DPI is 3.2 inches and counts as a phone.
				float numberOfInches = Screen.height/smallestDPI;
				
				if (numberOfInches < 4)
					return true;
			}
		}
		
		// Reached on iPhone, on other platforms and on Android screens of 4 inches or more.
		return false;
	}
}
