/*
 * Plays one random clip from soundCue through SoundManager once per activation, with pitch and
 * volume drawn from the min and max ranges. Disabling clears isPlaying and enabling resets the
 * mute and pitch multiplier, so each re-enable plays once more.
 */
using UnityEngine;

public class ParticleSystemOneShotOnActive : MonoBehaviour
{
	public AudioClip[] soundCue;
	public float minPitch = 1f;
	public float maxPitch = 1f;
	public float minVolume = 1f;
	public float maxVolume = 1f;

	internal bool effectMute = false;
	internal float effectPitch = 1f;

	bool isPlaying;

	void OnEnable()
	{
		effectMute = false;
		effectPitch = 1f;
	}

	void OnDisable()
	{
		isPlaying = false;
	}

	void Start()
	{
	}

	void Update()
	{
		if (!isPlaying)
		{
			// Set before the mute check, so a muted activation is skipped outright rather than
			// played later; soundCue needs at least one clip.
			isPlaying = true;

			if (effectMute)
			{
				return;
			}

			AudioClip sound = soundCue[Random.Range(0, soundCue.Length)];
			float pitch = Random.Range(minPitch, maxPitch) * effectPitch;
			float volume = Random.Range(minVolume, maxVolume);

			SoundManager.data.pos = gameObject.transform.position;
			SoundManager.data.volume = volume;
			SoundManager.data.pitch = pitch;
			SoundManager.PlayOneShot(sound);
		}
	}
}
