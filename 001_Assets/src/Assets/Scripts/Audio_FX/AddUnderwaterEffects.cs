/*
 * Adds underwater-style reverb, chorus and low-pass filters to the main camera while the loaded
 * level's name contains "Aqua", and switches them off again once a level without "Aqua" in its
 * name is loaded.
 */
using UnityEngine;

public class AddUnderwaterEffects : MonoBehaviour
{
    private bool effectsLoaded;
    private AudioReverbFilter reverb;
    private AudioChorusFilter chorus;
    private AudioLowPassFilter lpf;

	void Start()
    {
	}
	
	void Update()
    {
        if(Application.loadedLevelName.Contains("Aqua") && !effectsLoaded)
        {
            // The filters are created and configured only on the first entry into such a level;
            // later entries reuse the cached components and just re-enable them.
            if(reverb == null || chorus == null || lpf == null)
            {
                reverb = Camera.main.gameObject.AddComponent<AudioReverbFilter>();
                chorus = Camera.main.gameObject.AddComponent<AudioChorusFilter>();
                lpf = Camera.main.gameObject.AddComponent<AudioLowPassFilter>();

                reverb.reverbPreset = AudioReverbPreset.Underwater;
                chorus.dryMix = 0.7f;
                chorus.wetMix1 = 0.2f;
                chorus.wetMix2 = 0.2f;
                chorus.wetMix3 = 0.2f;
                chorus.delay = 40f;
                chorus.rate = 0.4f;
                chorus.depth = 0.8f;
                chorus.feedback = 0.4f;
                lpf.cutoffFrequency = 6000f;
            }

            reverb.enabled = true;
            chorus.enabled = true;
            lpf.enabled = true;
            
            effectsLoaded = true;
        }

        // The effectsLoaded flag makes each branch run once per level change instead of every
        // frame.
        if(!Application.loadedLevelName.Contains("Aqua") && effectsLoaded)
        {
            reverb.enabled = false;
            chorus.enabled = false;
            lpf.enabled = false;
            effectsLoaded = false;
        }
	}
}
