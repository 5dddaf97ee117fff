/*
 * Holds global UI settings as a ScriptableObject loaded lazily from Resources under RESOURCE_NAME,
 * and MUISystem.UpdateData copies the GUI size, sounds, press-and-hold time and gray-button flag
 * out of it.
 */
using UnityEngine;

public class MUISystemOptions : ScriptableObject
{
    public const string RESOURCE_NAME = "MUISystemOptions";

    private static MUISystemOptions _instance;

    public int guiWidth = 960;
    public int guiHeight = 640;
    public float globalLineLeading = 0.0f;
    public AudioClip uiMouseOver = null;
    public AudioClip uiSelect = null;
    public bool grayButtonsOnDisable = true;
    public float pressAndHoldTime = 0.5f;

    public static MUISystemOptions instance
    {
        get
        {
            if (_instance == null)
            {
                // If this load yields null, the next access tries the load again.
                _instance = (MUISystemOptions)Util.ResourcesLoad(RESOURCE_NAME, typeof(MUISystemOptions));
            }

            return _instance;
        }
    }
}
