/*
 * Plays a randomly chosen clip with a random pitch and volume, and optionally a random low-pass
 * cutoff. It plays on this object's AudioSource, or, when there is none, as a one-shot through
 * SoundManager. It plays once in Awake and again each time the object is re-enabled, unless fewer
 * than cooldown seconds have passed since the last play.
 */
using UnityEngine;

[AddComponentMenu("Audio/Random Sound Container")]
public class RandomSoundContainer : MonoBehaviour {
	public AudioClip[] SoundEffect;
	public float minVol = 1;	
	public float maxVol = 1;
	public float minPitch = 1;	
	public float maxPitch = 1;	
	public float minDistance = 5;
	public float maxDistance = 80;
	public bool useLpf = false;
	public float minFilterCutoff = 22000;
	public float maxFilterCutoff = 22000;
	public float cooldown = 0.1f;
	
	private AudioLowPassFilter lpf;
	private float lastPlayTime = 0;
	
	/// <summary>
	/// Awake runs before the first OnEnable, and stamping lastPlayTime here makes that OnEnable
	/// fall inside a positive cooldown, so the sound is not played twice on activation.
	/// </summary>
	public void Awake(){
        PlayRandomSound();
		lastPlayTime = Time.time;
	}
	
	public void OnEnable() {
		if (Time.time - lastPlayTime < cooldown) return;
		PlayRandomSound();
	}

	
	
	//this is called from external scripts...
	public void PlayRandomSound(){
		if(SoundEffect != null && SoundEffect.Length > 0){
			AudioClip chosenClip = SoundEffect[Random.Range(0, SoundEffect.Length)];
			float pitch = Random.Range(minPitch, maxPitch);
			float volume = Random.Range(minVol, maxVol);
			if(useLpf){
				// An existing filter on the object is reused; one is added only when none exists.
				lpf = (AudioLowPassFilter) gameObject.GetComponent(typeof(AudioLowPassFilter));
				if(lpf == null)
					lpf = gameObject.AddComponent<AudioLowPassFilter>();
				float cutoff = Random.Range(minFilterCutoff, maxFilterCutoff);
				lpf.cutoffFrequency = cutoff;
			
				if(audio == null){
					SoundManager.data.clip = chosenClip;
					SoundManager.data.pos = gameObject.transform.position;
					SoundManager.data.volume = volume;
					SoundManager.data.pitch = pitch;
					SoundManager.data.minDistance = minDistance;
					SoundManager.data.maxDistance = maxDistance;
					SoundManager.data.cutoffFreq = cutoff;
					SoundManager.PlayOneShot();
				}else{
					audio.clip = chosenClip;
					audio.volume = volume;
					audio.pitch = pitch;
					audio.Play();
				}
				
			}else{
				//no filter version
				if(audio == null){
					SoundManager.data.clip = chosenClip;
					SoundManager.data.pos = gameObject.transform.position;
					SoundManager.data.volume = volume;
					SoundManager.data.pitch = pitch;
					SoundManager.data.minDistance = minDistance;
					SoundManager.data.maxDistance = maxDistance;
					SoundManager.PlayOneShot();
				}else{
					audio.clip = chosenClip;
					audio.volume = volume;
					audio.pitch = pitch;
					audio.Play();
				}
				
			}
			
		}
		// Every call resets the cooldown timer, even when there were no clips to play.
		lastPlayTime = Time.time;
	}
	
}
