/*
 * Plays background music from playlists loaded in Init, driving one AudioSource through the states
 * Idling, FadingIn, Playing and FadingOut. The static Play, Stop and Pause calls, along with
 * PlayPlaylist, only set nextState and the queued playlist and clip. Update applies the change on
 * its next run: ExitState for the old state, a reset of the timer and starting volume, then
 * EnterState for the new one. FadingIn loads and starts the queued clip, and FadingOut ends in
 * Idling, which starts any queued playlist. The music volume lives in PlayerPrefs, and the source
 * ignores listener volume so the SFX setting leaves it alone.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireType(typeof(AudioSource))] 
public class MusicManager : Saveable
{
	/// <summary>
	/// What is sounding now. The next pair below holds the queued choice, which
	/// EnterState(FadingIn) moves here.
	/// </summary>
	private MusicPlaylistEntry activePlaylist = null;
	private MusicPlaylistClip activePlaylistClip = null;

	private MusicPlaylistEntry nextPlaylist = null;
	private MusicPlaylistClip nextPlaylistClip = null;
	
	private AudioSource audioSource = null;
	
	/// <summary>
	/// Keyed by the lower-cased display name, and _Play lower-cases its argument, so lookups ignore
	/// case. With duplicate names, the later entry wins.
	/// </summary>
	private Dictionary<string, MusicPlaylistEntry> playlists = new Dictionary<string, MusicPlaylistEntry>();

	public static MusicManager instance { get { return Singleton<MusicManager>.instance; } }

	public float fadeTime = 1f;
	/// <summary>
	/// -1 means use fadeTime. Leaving FadingIn or FadingOut puts it back to -1.
	/// </summary>
	private float overrideFadeTime = -1f;
	
	/// <summary>
	/// Volume at the last transition. FadingOut scales down from this, so a fade-out starts from
	/// wherever the volume was.
	/// </summary>
	private float stateStartingVolume = 0f;
	
	private float stateTimer = 0f;
	
	/// <summary>
	/// -1 marks "not yet read from PlayerPrefs". The setter clamps to 0..1, so -1 is never stored
	/// again.
	/// </summary>
	private static float _maxVolume = -1f;
	public static float MaxVolume
	{
		get
		{
			if (_maxVolume == -1f) // Lazy
			{
				_maxVolume = PlayerPrefs.GetFloat("Music Volume", 0.75f);
			}
			return _maxVolume;
		}
		set
		{
			_maxVolume = Mathf.Clamp01(value);
			if (instance != null && instance.audioSource != null)
			{
				if (instance.audioSource.volume > _maxVolume || instance.GetState() == MusicManagerState.Playing) // If they turned the music down, or the user is listening to music, render every slider update
				{
					instance.audioSource.volume = _maxVolume;
				}
			}
			PlayerPrefs.SetFloat("Music Volume", _maxVolume);
		}
	}
	
	private MusicManagerState state = MusicManagerState.Idling;
	private MusicManagerState nextState = MusicManagerState.Idling;
	
	private bool isPaused = false;
	
	public MusicManagerState GetState()
	{
		return state;
	}
	
	public static void Play(string name)
	{
		Play(name, -1f);
	}
	
	public static void Play(string name, float fadeInTime)
	{
		if (instance != null)
		{
			instance._Play(name, fadeInTime);
		}
	}
	
	public static void Stop(float fadeOutTime)
	{
		if (instance != null)
		{
			instance._Stop(fadeOutTime);
		}
	}
	
	public static void Pause(bool pause)
	{
		if (instance != null)
		{
			instance._Pause(pause);
		}
	}
	
	public override void Init()
	{
		// The default is the first entry with isDefault, in this dictionary's enumeration order.
		Dictionary<int, ManagedEntry> entries = JsonManager.ManagedEntriesDictionary[typeof(MusicPlaylistEntry)];
		bool foundDefault = false;
		MusicPlaylistEntry def = null;
		foreach (var kvp in entries)
		{
			MusicPlaylistEntry msc = kvp.Value as MusicPlaylistEntry;
			playlists[msc.displayName.ToLower()] = msc;

			if (!foundDefault && msc.isDefault)
			{
				def = msc;
				foundDefault = true;
			}
		}

		audioSource = GetComponent<AudioSource>();
		if (audioSource == null) // This should never happen
		{
			GeneratedPlugin.DebugLogError("Music Manager object must have an Audio Source component attached, you should add one now!");
			audioSource = gameObject.AddComponent<AudioSource>();
		}
		
		audioSource.ignoreListenerVolume = true;
		audioSource.volume = MaxVolume;
		
		if (foundDefault)
		{
			// Queues the default with state forced to Idling and nextState to FadingIn, so the
			// first Update fades it in.
			PlayPlaylist(def);
		}
	}
	
	private void EnterState()
	{
		switch (state)
		{
			case MusicManagerState.Idling: // Track has finished, find the next one to play
				if (nextPlaylist != null)
				{
					PlayPlaylist(nextPlaylist);
				}
				break;
				
			case MusicManagerState.FadingIn: // Music was started, fade in new track
				// Needs nextPlaylistClip, which PlayPlaylist always sets before queuing FadingIn.
				audioSource.volume = 0f;
				audioSource.loop = nextPlaylistClip.loop;
				audioSource.clip = AssetManager.instance.GetAsset<AudioClip>(nextPlaylistClip.audioClip);
				audioSource.Play();
				activePlaylist = nextPlaylist;
				activePlaylistClip = nextPlaylistClip;
				nextPlaylist = null;
				nextPlaylistClip = null;
				break;
				
			case MusicManagerState.FadingOut: // Track is finished or we're switching songs
				break;
				
			case MusicManagerState.Playing:
				break;
		}
	}
	
	private void ExitState()
	{
		switch (state)
		{
			case MusicManagerState.Idling:
				break;
				
			case MusicManagerState.FadingIn:
				overrideFadeTime = -1f;
				break;
				
			case MusicManagerState.FadingOut:
				audioSource.volume = 0f;
				audioSource.Stop();
				overrideFadeTime = -1f;
				break;
				
			case MusicManagerState.Playing:
				break;
		}
	}

	public void Update()
	{
		// On a transition frame the timer is not advanced, so pct is 0 for that frame.
		if (state != nextState) // New state, we need to do some initialization
		{
			ExitState();
			
			GeneratedPlugin.DebugLog("MusicManager Transition: " + state + " => " + nextState + " (Volume: " + audioSource.volume + ")");
			
			state = nextState;
			stateTimer = 0f;
			stateStartingVolume = audioSource.volume;
			
			EnterState();
		}
		else // Update cooldown timer
		{
			// Returning here also skips the Playing check below, so a paused source is not
			// mistaken for a finished track. The fade timer stays frozen until unpaused.
			if (isPaused)
			{
				return;
			}
			stateTimer += Time.deltaTime;
		}
		
		// With fadeTime 1 and timer 0.5, pct is 0.5, so FadingIn sets 0.375 when MaxVolume is
		// 0.75.
		float pct = stateTimer / (overrideFadeTime >= 0f ? overrideFadeTime : fadeTime);
		
		switch (state)
		{
			case MusicManagerState.FadingIn:
				audioSource.volume = Mathf.Clamp(MaxVolume * pct, 0f, MaxVolume);
				
				if (pct >= 1f)
				{
					nextState = MusicManagerState.Playing;
				}
				break;
				
			case MusicManagerState.FadingOut:
				// For example, starting volume 0.6 at pct 0.25 gives 0.45.
				pct = 1f - pct;
				audioSource.volume = Mathf.Clamp(stateStartingVolume * pct, 0f, MaxVolume);
				
				if (pct <= 0f)
				{
					nextState = MusicManagerState.Idling;
				}
				break;
				
			case MusicManagerState.Playing:
				// PlayPlaylist sets nextState to FadingIn and forces state to Idling, which
				// overrides the Idling set just above. The next clip of the same playlist then
				// fades in.
				if (!audioSource.isPlaying) // End of the track, let's start over
				{
					nextState = MusicManagerState.Idling;
					PlayPlaylist(activePlaylist);
				}
				break;
		}
	}
	
	private void _Stop(float fadeOutTime)
	{
		// Paused music jumps straight to Idling, because its frozen timer would never finish a
		// fade-out.
		if (state != MusicManagerState.Idling)
		{
			overrideFadeTime = fadeOutTime;
			activePlaylist = null;
			activePlaylistClip = null;
			nextPlaylist = null;
			nextPlaylistClip = null;
			if (isPaused)
			{
				nextState = MusicManagerState.Idling;
				isPaused = false;
			}
			else
			{
				nextState = MusicManagerState.FadingOut;
			}
		}
	}

	private void _Pause(bool pause)
	{
		if (state != MusicManagerState.Idling && isPaused != pause) // only music that is paused resumes: Play starts a playing clip over
		{
			isPaused = pause;
			if (isPaused)
			{
				audioSource.Pause();
			}
			else
			{
				audioSource.Play();
			}
		}
	}
	
	private void _Play(string playlistName, float fadeInTime)
	{
		playlistName = playlistName.ToLower();
		if (!playlists.ContainsKey(playlistName))
		{
			GeneratedPlugin.DebugLogError("Missing " + playlistName + " from playlists.");
			return;
		}
		
		// Asking for the playlist already active does nothing, so the current track is not
		// restarted.
		if (playlists[playlistName] != activePlaylist)
		{
			PlayPlaylist(playlists[playlistName], fadeInTime);
		}
	}
	
	private void PlayPlaylist(MusicPlaylistEntry playlist)
	{
		PlayPlaylist(playlist, -1f);
	}
	
	private void PlayPlaylist(MusicPlaylistEntry playlist, float fadeInTime)
	{
		// Playlists with id at or below 0, or with no clips, are ignored.
		if (playlist.id <= 0 || playlist.audioClips == null || playlist.audioClips.Length == 0)
		{
			return;

		}
		overrideFadeTime = fadeInTime;
		
		// When refilling the active playlist, the clip just played is dropped, unless it is the
		// only one, so no clip repeats back to back.
		if (playlist.unplayedClips.Count == 0)
		{
			playlist.unplayedClips.AddRange(playlist.audioClips);
			if (playlist == activePlaylist && playlist.unplayedClips.Count > 1)
			{
				playlist.unplayedClips.Remove(activePlaylistClip);
			}
		}
		
		// Without shuffle, clips play in audioClips order.
		MusicPlaylistClip clip = playlist.unplayedClips[0];
		if (playlist.shuffle)
		{
			clip = playlist.unplayedClips[UnityEngine.Random.Range(0, playlist.unplayedClips.Count)];
		}
		playlist.unplayedClips.Remove(clip);
		
		nextPlaylist = playlist;
		nextPlaylistClip = clip;
		
		// Switching to a different playlist while music plays fades out first. Idling then calls
		// PlayPlaylist again for the queued playlist. Otherwise state is forced to Idling, so the
		// queued clip replaces the current one without a fade-out.
		if (nextPlaylist != activePlaylist && state != MusicManagerState.Idling)
		{
			nextState = MusicManagerState.FadingOut;
		}
		else
		{
			nextState = MusicManagerState.FadingIn;
			state = MusicManagerState.Idling;
		}
	}
}
