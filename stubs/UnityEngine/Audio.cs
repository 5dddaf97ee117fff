// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener, filters): nothing is heard; a source plays its clip
// for length / pitch seconds of game time, worked out lazily from Time.time.
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
	public enum AudioReverbPreset { Off = 0, Generic = 1, PaddedCell = 2, Room = 3, Bathroom = 4, Livingroom = 5, Stoneroom = 6, Auditorium = 7, Concerthall = 8, Cave = 9, Arena = 10, Hangar = 11, CarpetedHallway = 12, Hallway = 13, StoneCorridor = 14, Alley = 15, Forest = 16, City = 17, Mountains = 18, Quarry = 19, Plain = 20, ParkingLot = 21, SewerPipe = 22, Underwater = 23, Drugged = 24, Dizzy = 25, Psychotic = 26, User = 27 }

	public sealed class AudioClip : Object
	{
		int m_samples, m_channels = 1, m_frequency = 44100;
		AudioClip() { }

		// A silent clip of lengthSamples samples per channel: length = lengthSamples / frequency seconds.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			if (lengthSamples < 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("AudioClip.Create: invalid length, channels or frequency");
			return new AudioClip { name = name, m_samples = lengthSamples, m_channels = channels, m_frequency = frequency };
		}

		public float length { get { return (float)m_samples / m_frequency; } }
		public int samples { get { return m_samples; } }
		public int channels { get { return m_channels; } }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip m_clip;
		bool m_playing, m_paused;
		float m_pos, m_anchor, m_pitch = 1f, m_oneShotEnd = float.NegativeInfinity;

		public float volume = 1f, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f, spread, panLevel = 1f;
		public bool loop, bypassEffects, ignoreListenerVolume, playOnAwake = true;
		public int priority = 128;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

		static float Now { get { return Time.time; } }
		float Length { get { return m_clip != null ? m_clip.length : 0f; } }

		// Clip position (seconds) now, not wrapped.
		float Position { get { return m_playing && !m_paused ? m_pos + (Now - m_anchor) * Math.Abs(m_pitch) : m_pos; } }
		void Rebase(float pos) { m_pos = pos; m_anchor = Now; }
		bool ClipRunning { get { return m_playing && m_clip != null && (loop || Position < Length || m_pitch == 0f); } }

		public AudioClip clip {
			get { return m_clip; }
			set { if (!ReferenceEquals(value, m_clip)) { m_clip = value; m_playing = false; m_pos = 0; } }
		}
		public float pitch {
			get { return m_pitch; }
			set { Rebase(Position); m_pitch = value; }
		}
		public bool isPlaying { get { return !m_paused && (ClipRunning || Now < m_oneShotEnd); } }
		public float time {
			get {
				float len = Length;
				if (!ClipRunning || len <= 0) return 0f;
				return loop ? Position % len : Position;
			}
			set { Rebase(Mathf.Clamp(value, 0f, Length)); }
		}

		public void Play()
		{
			if (m_paused && m_playing) { m_paused = false; Rebase(m_pos); return; }
			m_paused = false;
			m_playing = m_clip != null;
			Rebase(0f);
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || m_pitch == 0f) return;
			m_oneShotEnd = Math.Max(m_oneShotEnd, Now + clip.length / Math.Abs(m_pitch));
		}
		public void Stop() { m_playing = false; m_paused = false; m_pos = 0; m_oneShotEnd = float.NegativeInfinity; }
		public void Pause()
		{
			if (!m_playing || m_paused) return;
			m_pos = Position;
			m_paused = true;
		}

		// playOnAwake: the source starts whenever it becomes enabled on an active object.
		internal override void EngineEnable() { if (playOnAwake && m_clip != null) Play(); }
		internal override void EngineDisable() { Stop(); }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public sealed class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
	}

	public sealed class AudioReverbFilter : Behaviour
	{
		public AudioReverbPreset reverbPreset = AudioReverbPreset.User;
	}

	public sealed class AudioChorusFilter : Behaviour
	{
		public float dryMix = 0.5f, wetMix1 = 0.5f, wetMix2 = 0.5f, wetMix3 = 0.5f, delay = 40f, rate = 0.8f, depth = 0.03f, feedback;
	}
}
