/*
 * Pooled carrier for one sound. OnEnable resets the AudioSource and low-pass filter each time the
 * object leaves the pool. Update returns the object to the pool once the timer reaches killTime,
 * which SoundManager.PlayOneShot sets to clip length divided by pitch.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PooledAudioOneShot : MonoBehaviour {
	private float timer = 0f;
	
	internal float killTime = 0f;
	
	internal AudioLowPassFilter lpf = null;
	
	private Transform prefabOverride = null;

	public void Awake()
	{
		// Guarantees a filter, so SoundManager can enable it without a null check.
		lpf = gameObject.GetComponent<AudioLowPassFilter>();
		if (lpf == null)
		{
			lpf = gameObject.AddComponent<AudioLowPassFilter>();
		}
	}

	void OnEnable()
	{
		timer = 0f;
		audio.volume = 1f;
        audio.pitch = 1f;
        audio.priority = 128;

		if (lpf != null)
		{
			lpf.cutoffFrequency = 22000f;
			lpf.enabled = false;
		}
		audio.bypassEffects = false;
		
		audio.minDistance = SoundManager.defaultRolloffMinDistance;
		audio.maxDistance = SoundManager.defaultRolloffMaxDistance;
	}
	
	public void SetPrefabOverride(Transform t)
	{
		prefabOverride = t;
	}
	
	public void Update () {
		// A killTime of 0 returns the object on its next Update; KillBunny relies on this.
		if (timer >= killTime)
		{
			if (lpf != null)
			{
				lpf.cutoffFrequency = 22000f;
				lpf.enabled = false;
			}
			// It goes back under the prefab it was spawned from: the override if one was given,
			// otherwise SoundManager's OneShotPrefab.
			if (prefabOverride != null)
			{
				Pool.Destroy(gameObject, prefabOverride);
			}
			else
			{
				if (SoundManager.instance != null && SoundManager.instance.OneShotPrefab != null)
				{
					Pool.Destroy(gameObject, SoundManager.instance.OneShotPrefab);
				}
				else
				{
					Pool.Destroy(gameObject);
				}
			}
		}
		
		timer += Time.deltaTime;
	}
}
