/*
 * Component on MUISystem's object holding UI and results-screen clips and playing them as
 * one-shots through SoundManager at the main camera's position. The instance getter finds or adds
 * it on first use; each play fills SoundManager.data before calling PlayOneShot.
 */
using UnityEngine;

public class MUISounds : MonoBehaviour {
	
	[HideInInspector]
	public AudioClip uiMouseOver;
	[HideInInspector]
	public AudioClip uiSelect;
	
	// the results screen's sounds
	public AudioClip resultsCounterLoop;
	public AudioClip resultsItemAppear;
	public AudioClip oneStar;
	public AudioClip twoStars;
	public AudioClip threeStars;
	
	static MUISounds _instance;	
	
	internal float uiMinDistance = 499f, uiMaxDistance = 500f;
	
	public static MUISounds instance {
		get {
			if(_instance == null)
			{
				_instance = MUISystem.instance.GetComponent<MUISounds>();
				if(_instance == null)
				{
					_instance = MUISystem.instance.gameObject.AddComponent<MUISounds>();
				}
			}
			
			return _instance;
		}
	}
	
	public void PlayUISound(AudioClip clip) {
		// A null or destroyed clip evaluates false, so nothing plays.
		if(clip)
		{
			SoundManager.data.clip = clip;
			SoundManager.data.pos = Camera.main.transform.position;
			SoundManager.data.minDistance = uiMinDistance;
			SoundManager.data.maxDistance = uiMaxDistance;
			SoundManager.data.bypassFx = true;
			SoundManager.PlayOneShot();
		}
	}
	
	public void PlayUISound(AudioClip clip, float volume, float pitch) {
		if(clip)
		{
			// Volume and pitch are written only for a usable clip, then the one-argument overload
			// sets the rest and plays.
			SoundManager.data.volume = volume;
			SoundManager.data.pitch = pitch;
			PlayUISound(clip);
		}
	}
	
	public void PlayUISoundEvent (string eventName) {
	}
}
