/*
 * Options screen. It saves both slider values when enabled, and on Back it reports to analytics
 * each volume that changed, as a whole percentage, before returning to the main menu.
 */
using UnityEngine;

public class GUIOptionsScreen : MonoBehaviour
{
    public static GUIOptionsScreen instance
    {
        get { return DisabledSingleton<GUIOptionsScreen>.instance; }
    }

	public SliderMusic sliderMusic;
	public SliderSFX sliderSFX;

    private float startingMusicVolume;
    private float startingSFXVolume;

    public MUIButton ButtonBack;

    // Use this for initialization
    protected void Start()
    {
        ButtonBack.SetClickCallback(this.OnBtnBackClicked);
        
    }

    public void OnEnable()
    {
		startingMusicVolume = sliderMusic.GetSliderValue();
        startingSFXVolume = sliderSFX.GetSliderValue();
        Analytics.Screen("Options");
    }

    private void Toggle(bool on)
    {
    }

    private void OnBtnBackClicked(MUIElement elem)
    {
		float newMusicVol = sliderMusic.GetSliderValue();
        float newSFXVol = sliderSFX.GetSliderValue();

        // Exact float comparison: moving a slider and putting it back on the same value reports
        // nothing.
        if (newMusicVol != startingMusicVolume)
        {
            // For example, 0.7349 × 100 = 73.49, which rounds to 73; Mathf.RoundToInt sends exact
            // halves to the even number, so 73.5 becomes 74.
            AnalyticsManager.SessionCounter("Music Volume", Mathf.RoundToInt(newMusicVol * 100f));
        }

        if (newSFXVol != startingSFXVolume)
        {
            AnalyticsManager.SessionCounter("SFX Volume", Mathf.RoundToInt(newSFXVol * 100f));
        }
        
        Util.SetActive(gameObject, false);
        Util.SetActive(GUIMainScreen.instance.gameObject, true, false);    
    }

}
