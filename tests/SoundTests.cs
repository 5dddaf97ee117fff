using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Sound effects, music, sound components and the animation-event sound hooks.
public class SoundTests : GameTest
{
	// a restart: the volumes the game keeps in memory forgotten (the next read takes them from PlayerPrefs)
	static void ForgetVolumes()
	{
		typeof(MusicManager).GetField("_maxVolume", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, -1f);
		AudioListener.volume = 1f;
	}

	public override void Dispose()
	{
		ForgetVolumes();
		base.Dispose();
	}

	// the boot scene's SoundManager and its one-shot template (under an inactive holder)
	static SoundManager Sounds()
	{
		Transform holder = Build.Obj("Templates", null).transform;
		holder.gameObject.SetActive(false);
		SoundManager sm = Build.Obj("SoundManager", null, typeof(SoundManager)).GetComponent<SoundManager>();
		sm.OneShotPrefab = Build.Obj("OneShot", holder, typeof(AudioSource), typeof(PooledAudioOneShot)).transform;
		return sm;
	}

	// the boot scene's MusicManager, with the playlists' clips registered through a ResourceReferencer
	static AudioSource Music(float maxVolume)
	{
		Build.Obj("ResourceReferencer", null, typeof(ResourceReferencer)).GetComponent<ResourceReferencer>().allAssets = Scenes.MusicClips();
		GameObject go = Build.Obj("MusicManager", null, typeof(AudioSource), typeof(MusicManager));
		MusicManager.MaxVolume = maxVolume;
		go.GetComponent<MusicManager>().Init();
		return go.audio;
	}

	static MusicManagerState State { get { return MusicManager.instance.GetState(); } }

	// an object whose components get their fields before Awake, as a scene's would
	static T Inactive<T>(string name, params Type[] more) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type t in more) go.AddComponent(t);
		return go.AddComponent<T>();
	}

	// the playing one-shot of that clip
	static AudioSource Shot(AudioClip clip)
	{
		return Object.FindObjectsOfType(typeof(PooledAudioOneShot)).Select(p => ((Component)p).audio).Single(a => a.clip == clip);
	}

	static AudioClip[] Playing { get { return Object.FindObjectsOfType(typeof(PooledAudioOneShot)).Select(p => ((Component)p).audio.clip).ToArray(); } }

	static void Until(Func<bool> condition, float dt = 0.25f, int max = 2000)
	{
		for (int i = 0; i < max && !condition(); i++) Host.Frame(dt);
		Assert.True(condition());
	}

	[Fact]
	public void OneShotPlaysWithItsDataAndReturnsToThePoolAfterLengthOverPitch()
	{
		Sounds();
		AudioClip clip = Build.Clip("hit", 1f);
		Transform master = Build.Obj("Master", null).transform;
		SoundManager.data.clip = clip;
		SoundManager.data.pos = new Vector3(1, 2, 3);
		SoundManager.data.volume = 0.5f;
		SoundManager.data.pitch = 2f;
		SoundManager.data.minDistance = 3f;
		SoundManager.data.maxDistance = 30f;
		SoundManager.data.cutoffFreq = 800f;
		SoundManager.data.bypassFx = true;
		SoundManager.data.master = master;
		GameObject shot = SoundManager.PlayOneShot();

		AudioSource src = shot.audio;
		Assert.True(src.isPlaying);
		Assert.Same(clip, src.clip);
		Assert.Equal(new[] { 0.5f, 2f, 3f, 30f, 0f }, new[] { src.volume, src.pitch, src.minDistance, src.maxDistance, src.dopplerLevel });
		Assert.True(src.bypassEffects);
		Assert.Equal(AudioRolloffMode.Linear, src.rolloffMode);
		Assert.Same(master, shot.transform.parent);
		Assert.Equal(new Vector3(1, 2, 3), shot.transform.position);
		AudioLowPassFilter lpf = shot.GetComponent<AudioLowPassFilter>();
		Assert.True(lpf.enabled);
		Assert.Equal(800f, lpf.cutoffFrequency);
		Assert.Null(SoundManager.data.clip);
		Assert.Equal(1f, SoundManager.data.pitch);

		Host.Frames(28);
		Assert.True(shot.activeSelf);
		Host.Frames(6);
		Assert.False(shot.activeSelf);

		// the next one-shot is the pooled one, its settings back to their defaults
		Assert.Same(shot, SoundManager.PlayOneShot(clip));
		Assert.False(lpf.enabled);
		Assert.Equal(1f, src.pitch);
		Assert.Equal(50f, src.maxDistance);
	}

	[Fact]
	public void KillBunnyStopsOnlyTheOneShotPlayingThatClip()
	{
		Sounds();
		GameObject shot = SoundManager.PlayOneShot(Build.Clip("roar", 5f));
		SoundManager.KillBunny(shot, Build.Clip("other", 5f));
		Assert.True(shot.activeSelf);
		SoundManager.KillBunny(shot, shot.audio.clip);
		Assert.False(shot.activeSelf);
		Assert.False(shot.audio.isPlaying);
		SoundManager.KillBunny(null, null);
	}

	[Fact]
	public void MusicPlaysTheDefaultPlaylistFadingIn()
	{
		AudioSource src = Music(0.5f);
		Host.Frame();
		Assert.Equal(MusicManagerState.FadingIn, State);
		Assert.Equal("music_default", src.clip.name);
		Assert.True(src.loop && src.isPlaying && src.ignoreListenerVolume);
		Host.Frames(30);
		Assert.Equal(0.25f, src.volume, 2);
		Host.Frames(33);
		Assert.Equal(MusicManagerState.Playing, State);
		Assert.Equal(0.5f, src.volume);
		Assert.Contains("MusicManager Transition: Idling => FadingIn", log.ToString());
	}

	[Fact]
	public void MenuFadesOutTheDefaultAndMovesThroughItsShuffledClipsWithoutRepeats()
	{
		AudioSource src = Music(1f);
		Host.Frames(70);
		MusicManager.Play("Menu");
		Host.Frame();
		Assert.Equal(MusicManagerState.FadingOut, State);
		Host.Frames(30);
		Assert.Equal(0.5f, src.volume, 2);
		Assert.Equal("music_default", src.clip.name);
		Until(() => State == MusicManagerState.Playing, 1f / 60f);
		Assert.StartsWith("music_menu_", src.clip.name);
		Assert.False(src.loop);

		for (int i = 0; i < 6; i++) {
			AudioClip last = src.clip;
			Until(() => !src.isPlaying);
			Until(() => State == MusicManagerState.Playing);
			Assert.StartsWith("music_menu_", src.clip.name);
			Assert.NotSame(last, src.clip);
		}
		MusicManager.Play("menu");
		Host.Frame();
		Assert.Equal(MusicManagerState.Playing, State);
	}

	[Fact]
	public void MusicPausesAndStopsWithAFade()
	{
		AudioSource src = Music(1f);
		Host.Frames(70);
		MusicManager.Pause(true);
		float at = src.time;
		Host.Frames(120);
		Assert.False(src.isPlaying);
		Assert.Equal(at, src.time);
		Assert.Equal(MusicManagerState.Playing, State);
		MusicManager.Pause(false);
		Assert.True(src.isPlaying);

		MusicManager.Stop(0.5f);
		Host.Frames(16);
		Assert.Equal(MusicManagerState.FadingOut, State);
		Assert.Equal(0.5f, src.volume, 1);
		Host.Frames(30);
		Assert.Equal(MusicManagerState.Idling, State);
		Assert.False(src.isPlaying);
		Assert.Equal(0f, src.volume);
	}

	[Fact]
	public void AMissingPlaylistIsReportedAndTheMusicGoesOn()
	{
		AudioSource src = Music(1f);
		Host.Frames(70);
		MusicManager.Play("Nowhere");
		Host.Frame();
		Assert.Contains("Missing nowhere from playlists.", log.ToString());
		Assert.Equal("music_default", src.clip.name);
		Assert.Equal(MusicManagerState.Playing, State);
	}

	[Fact]
	public void RandomSoundContainerPlaysARandomClipPitchVolumeAndCutoffNotTwiceWithinItsCooldown()
	{
		AudioClip[] clips = { Build.Clip("crack1", 1f), Build.Clip("crack2", 1f) };
		RandomSoundContainer rsc = Inactive<RandomSoundContainer>("Crate", typeof(AudioSource));
		AudioSource src = rsc.audio;
		src.playOnAwake = false;
		rsc.SoundEffect = clips;
		rsc.minVol = 0.2f; rsc.maxVol = 0.4f;
		rsc.minPitch = 0.8f; rsc.maxPitch = 1.2f;
		rsc.useLpf = true;
		rsc.minFilterCutoff = 500f; rsc.maxFilterCutoff = 1000f;
		rsc.gameObject.SetActive(true);

		Assert.True(src.isPlaying);
		Assert.Contains(src.clip, clips);
		Assert.InRange(src.volume, 0.2f, 0.4f);
		Assert.InRange(src.pitch, 0.8f, 1.2f);
		Assert.InRange(rsc.GetComponent<AudioLowPassFilter>().cutoffFrequency, 500f, 1000f);

		src.Stop();
		rsc.gameObject.SetActive(false);
		rsc.gameObject.SetActive(true);
		Assert.False(src.isPlaying);
		Host.Frames(7);
		rsc.gameObject.SetActive(false);
		rsc.gameObject.SetActive(true);
		Assert.True(src.isPlaying);
	}

	[Fact]
	public void RandomSoundContainerWithoutASourcePlaysAOneShotThroughItsFilter()
	{
		Sounds();
		RandomSoundContainer rsc = Inactive<RandomSoundContainer>("Rubble");
		rsc.SoundEffect = new[] { Build.Clip("rubble", 1f) };
		rsc.useLpf = true;
		rsc.minFilterCutoff = 300f; rsc.maxFilterCutoff = 400f;
		rsc.gameObject.SetActive(true);
		AudioLowPassFilter shotLpf = ((Component)Object.FindObjectOfType(typeof(PooledAudioOneShot))).GetComponent<AudioLowPassFilter>();
		Assert.True(shotLpf.enabled);
		Assert.InRange(shotLpf.cutoffFrequency, 300f, 400f);
		Assert.Equal(shotLpf.cutoffFrequency, rsc.GetComponent<AudioLowPassFilter>().cutoffFrequency);
	}

	[Fact]
	public void PitchRandomizerAndParticleCueSetTheirSounds()
	{
		Sounds();
		PitchRandomizer pr = Build.Add<PitchRandomizer>(new GameObject("Engine"));
		pr.minPitch = 0.5f; pr.maxPitch = 0.6f;
		Host.Frame();
		Assert.InRange(pr.audio.pitch, 0.5f, 0.6f);

		ParticleSystemOneShotOnActive cue = Inactive<ParticleSystemOneShotOnActive>("Sparks");
		cue.soundCue = new[] { Build.Clip("sparks", 2f) };
		cue.minPitch = cue.maxPitch = 1.5f;
		cue.gameObject.SetActive(true);
		Host.Frame();
		Assert.Equal(1, Playing.Length);
		Assert.Equal(1.5f, ((PooledAudioOneShot)Object.FindObjectOfType(typeof(PooledAudioOneShot))).audio.pitch);
		Host.Frame();
		Assert.Equal(1, Playing.Length);
		cue.gameObject.SetActive(false);
		cue.gameObject.SetActive(true);
		Host.Frame();
		Assert.Equal(2, Playing.Length);
	}

	[Fact]
	public void UnderwaterEffectsAreOnOnlyInAquaLevels()
	{
		Host.RegisterScene("AquaCaves", () => { });
		Host.RegisterScene("Shell", () => { });
		GameObject cam = Build.Obj("Main Camera", null, typeof(Camera), typeof(AudioListener));
		cam.tag = "MainCamera";
		Object.DontDestroyOnLoad(cam);
		Object.DontDestroyOnLoad(Build.Obj("Underwater", null, typeof(AddUnderwaterEffects)));
		Host.Frame();
		Assert.Null(cam.GetComponent<AudioReverbFilter>());

		Application.LoadLevel("AquaCaves");
		Host.Frames(2);
		AudioReverbFilter reverb = cam.GetComponent<AudioReverbFilter>();
		AudioChorusFilter chorus = cam.GetComponent<AudioChorusFilter>();
		AudioLowPassFilter lpf = cam.GetComponent<AudioLowPassFilter>();
		Assert.True(reverb.enabled && chorus.enabled && lpf.enabled);
		Assert.Equal(AudioReverbPreset.Underwater, reverb.reverbPreset);
		Assert.Equal(0.7f, chorus.dryMix);
		Assert.Equal(6000f, lpf.cutoffFrequency);

		Application.LoadLevel("Shell");
		Host.Frames(2);
		Assert.False(reverb.enabled || chorus.enabled || lpf.enabled);
	}

	[Fact]
	public void CreatureAndGateHooksPlayOneShots()
	{
		Sounds();
		Build.Obj("Main Camera", null, typeof(Camera)).tag = "MainCamera";
		BarkerAnimationEvents barker = Inactive<BarkerAnimationEvents>("Barker");
		barker.transform.position = new Vector3(5, 5, 5);
		AudioClip roar = Build.Clip("roar", 4f), laugh = Build.Clip("laugh", 2f), land = Build.Clip("land", 1f);
		barker.roar = new[] { roar };
		barker.laugh = new[] { laugh };
		barker.jumpLanding = new[] { land };
		barker.gameObject.SetActive(true);

		barker.SendMessage("BarkerRoar");
		Assert.Equal(new[] { roar }, Playing);
		// the laugh cuts the roar short (its one-shot goes back to the pool, and the laugh takes it)
		barker.SendMessage("BarkerLaugh");
		Assert.Equal(new[] { laugh }, Playing);
		Assert.Equal(60f, Shot(laugh).maxDistance);
		barker.SendMessage("BarkerJumpLand");
		Assert.Same(land, barker.audio.clip);
		Assert.True(barker.audio.isPlaying);

		GateAnimationEvents gate = Build.Add<GateAnimationEvents>(new GameObject("Gate"));
		gate.gateOpen = Build.Clip("gate", 1f);
		gate.SendMessage("OpenGate");
		AudioSource gateShot = gate.GetComponentInChildren<AudioSource>();
		Assert.Same(gate.gateOpen, gateShot.clip);
		Assert.Equal(new[] { 10f, 85f }, new[] { gateShot.minDistance, gateShot.maxDistance });

		MiniPinballAnimationEvents pinball = Build.Add<MiniPinballAnimationEvents>(new GameObject("Pinball"));
		pinball.help = new[] { Build.Clip("help", 3f) };
		pinball.victory = new[] { Build.Clip("victory", 3f) };
		pinball.SendMessage("HelpVoiceOccasional", 1f);
		Assert.Contains(pinball.help[0], Playing);
		pinball.SendMessage("VictoryVoice");
		Assert.DoesNotContain(pinball.help[0], Playing);
		Assert.Contains(pinball.victory[0], Playing);
	}

	[Fact]
	public void SourceHooksPlayTheirClips()
	{
		Sounds();
		CameraAnimationEvents cutscene = Build.Add<CameraAnimationEvents>(new GameObject("CutsceneCamera"));
		cutscene.cutsceneCue = Build.Clip("cutscene", 5f);
		PianoRollAnimationEvents piano = Build.Add<PianoRollAnimationEvents>(new GameObject("Piano"));
		piano.glissandoBegin = Build.Clip("glissando", 2f);
		GameObject wallSound = new GameObject("WallSound");
		MovingWallAnimationEvents wall = Build.Add<MovingWallAnimationEvents>(new GameObject("Wall"));
		wall.ObjToPlayFrom = wallSound;
		wall.moveLoop = Build.Clip("grind", 1f);
		wall.wallImpact = Build.Clip("thud", 1f);
		Host.Frame();
		Assert.Equal(new[] { 0f, 360f, 0f }, new[] { cutscene.audio.panLevel, cutscene.audio.spread, cutscene.audio.dopplerLevel });

		cutscene.SendMessage("PlayCutsceneSound");
		piano.SendMessage("PlayPianoGlissando");
		Assert.True(cutscene.audio.isPlaying && piano.audio.isPlaying);
		Assert.Same(piano.glissandoBegin, piano.audio.clip);

		// the source that Start adds is given the move loop
		wall.SendMessage("PlayMoveLoop");
		Assert.Same(wall.moveLoop, wallSound.audio.clip);
		Assert.True(wallSound.audio.isPlaying && wallSound.audio.loop);
		Host.Frames(120);
		Assert.True(wallSound.audio.isPlaying);
		wall.SendMessage("StopMoveLoop");
		Assert.False(wallSound.audio.isPlaying);
		wall.SendMessage("PlayMoveLoop");
		wall.SendMessage("PlayWallStopImpact");
		Assert.False(wallSound.audio.isPlaying);
		Assert.Same(wall.wallImpact, wallSound.transform.GetChild(0).audio.clip);
	}

	[Fact]
	public void LaserLoopFadesInAndOut()
	{
		Sounds();
		LaserAnimationEvents laser = Build.Add<LaserAnimationEvents>(new GameObject("Laser"));
		laser.laserLoop = Build.Clip("laser", 1f);
		Host.Frame();
		AudioSource src = laser.audio;
		laser.SendMessage("PlayLaserLoop");
		Assert.True(src.isPlaying && src.loop);
		Assert.Equal(0f, src.volume);
		Host.Frames(15);
		Assert.Equal(0.5f, src.volume, 2);
		Host.Frames(20);
		Assert.Equal(1f, src.volume);

		laser.SendMessage("StopLaserLoop");
		Host.Frames(15);
		Assert.Equal(0.5f, src.volume, 2);
		Assert.True(src.isPlaying);
		Host.Frames(20);
		Assert.False(src.isPlaying);

		// stopped while it still fades in, it fades out and stops
		laser.SendMessage("PlayLaserLoop");
		Host.Frames(5);
		laser.SendMessage("StopLaserLoop");
		Host.Frames(40);
		Assert.False(src.isPlaying);
	}
}
