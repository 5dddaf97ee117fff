/*
 * Spawns pooled one-shot sound objects and stores the SFX volume, which it applies through
 * AudioListener.volume. Callers fill the shared static data, then call PlayOneShot(clip) or
 * PlayOneShot(). These pass data to PlayOneShot(AudioClipData) and then reset it, so the next
 * caller starts from defaults. That overload takes a prefab instance from the pool at the given
 * position, copies the settings onto its AudioSource, plays it, and sets killTime so
 * PooledAudioOneShot frees it when the clip ends.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public const float MAX_SFX_VOLUME = 1f;

	public Transform OneShotPrefab;

	internal float voiceTimer = 0.0f;
	internal bool canPlayVoice = true;
	internal float minVoiceTimeBetweenBails = 1.5f;

	internal static float defaultRolloffMinDistance = 5.0f;
	internal static float defaultRolloffMaxDistance = 50.0f;

	public static SoundManager instance { get { return Singleton<SoundManager>.instance; } }

	/// <summary>
	/// One instance shared by all callers. Set fields right before a PlayOneShot call, because that
	/// call resets them.
	/// </summary>
	public static AudioClipData data = new AudioClipData();

	private void Awake()
	{
		SetSFXVolume(GetSFXVolume());
	}

	public static float GetSFXVolume()
	{
		return PlayerPrefs.GetFloat("SFX Volume", MAX_SFX_VOLUME) / MAX_SFX_VOLUME;
	}

	public static void SetSFXVolume(float pct)
	{
		// Sets the listener volume and stores the same value. Sources that ignore listener volume,
		// such as the music, are not affected.
		PlayerPrefs.SetFloat("SFX Volume", AudioListener.volume = pct * MAX_SFX_VOLUME);
	}

	private void Update()
	{
		// While canPlayVoice is false the timer counts up. After minVoiceTimeBetweenBails (1.5 s
		// by default) it turns true again and the timer restarts at 0.
		if (!canPlayVoice)
		{
			voiceTimer += Time.deltaTime;
			if (voiceTimer >= minVoiceTimeBetweenBails)
			{
				canPlayVoice = true;
				voiceTimer = 0f;
			}
		}
	}

	public static GameObject PlayOneShot(AudioClip clip)
	{
		data.clip = clip;
		return PlayOneShot();
	}

	public static GameObject PlayOneShot()
	{
		GameObject retVal = PlayOneShot(data);
		data.Reset();

		return retVal;
	}

	public static GameObject PlayOneShot(AudioClipData dataIn)
	{
		Transform prefab = dataIn.poolObjectOverride;
		if (prefab == null)
		{
			// Falls back to the singleton's prefab, so a SoundManager must exist.
			prefab = instance.OneShotPrefab;
		}

		Transform t = Pool.Instantiate(prefab, dataIn.pos, Quaternion.identity);

		AudioSource tsource = t.GetComponent<AudioSource>();
		tsource.clip = dataIn.clip;
		tsource.volume = dataIn.volume;
		tsource.pitch = dataIn.pitch;
		tsource.priority = dataIn.priority;
		tsource.bypassEffects = dataIn.bypassFx;
		tsource.minDistance = dataIn.minDistance;
		tsource.maxDistance = dataIn.maxDistance;

		PooledAudioOneShot oneShot = t.GetComponent<PooledAudioOneShot>();
		// Override prefabs keep their own rolloff, filter and doppler. The default prefab gets
		// linear rolloff and no doppler, plus a low-pass filter only when cutoffFreq is non-zero.
		if (dataIn.poolObjectOverride != null)
		{
			oneShot.SetPrefabOverride(dataIn.poolObjectOverride);
		}
		else
		{
			tsource.rolloffMode = AudioRolloffMode.Linear;

			if (dataIn.cutoffFreq != 0f)
			{
				oneShot.lpf.enabled = true;
				oneShot.lpf.cutoffFrequency = dataIn.cutoffFreq;
			}
			tsource.dopplerLevel = 0f;
		}

		PlayAudioSource(tsource);
		// Pitch stretches playback time. For example, a 2 s clip at pitch 0.5 lives 4 s.
		oneShot.killTime = dataIn.clip.length / tsource.pitch;

		if (dataIn.master != null)
		{
			// Parenting makes the sound follow master.
			t.parent = dataIn.master;
		}

		return t.gameObject;
	}

	public class AudioClipData
	{
		public AudioClip clip;
		public Vector3 pos;
		public float volume;
		public float pitch;
		public int priority;
		public float minDistance;
		public float maxDistance;
		public float cutoffFreq;
		public bool bypassFx;
		public Transform master;
		public Transform poolObjectOverride;

		public AudioClipData() { Reset(); }

		public void Reset()
		{
			clip = null;
			// The default position is Vector3.one, not the origin.
			pos = Vector3.one;
			volume = 1f;
			pitch = 1f;
			priority = 128;
			maxDistance = SoundManager.defaultRolloffMaxDistance;
			minDistance = SoundManager.defaultRolloffMinDistance;
			cutoffFreq = 0f;
			bypassFx = false;
			master = null;
			poolObjectOverride = null;
		}
	}

	/// <summary>
	/// Stops only if the object still holds this clip, since a pooled object may already carry
	/// another sound. Zeroing killTime and calling Update returns it to the pool at once.
	/// </summary>
	public static void KillBunny(GameObject bunny, AudioClip clip)
	{
		if (bunny != null && clip == bunny.audio.clip)
		{
			bunny.audio.Stop();
			PooledAudioOneShot oneShot = bunny.GetComponent<PooledAudioOneShot>();
			oneShot.killTime = 0f;
			oneShot.Update();
		}
	}

	public static void PlayAudioSource(AudioSource src)
	{
		src.Play();
	}

	public static void PlayAudioSourceOneShot(AudioSource src, AudioClip clip)
	{
		src.PlayOneShot(clip);
	}
}
