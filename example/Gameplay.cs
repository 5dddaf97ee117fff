using UnityEngine;

// The gameplay objects of a level scene and the ball prefabs (the skins), built as the Unity prefabs would hold them.
public static class Gameplay
{
	static readonly string[] riderClips = { "idle", "intro", "start", "run", "jump", "jump_left", "jump_right", "jump_fly",
		"land_prep", "land", "impact_hard", "fail", "victory_start", "victory_loop", "victory_loop2", "victory_loop3" };

	// the skin prefabs that the EquippableSkin data names (Assets/Json/RemoteSync/items/skins.json.txt)
	public static Object[] Skins(Transform templates)
	{
		return new Object[] { Ball("RonRock", templates), Ball("GojiRock", templates) };
	}

	// a skin prefab: the ball (SplineRock with its body, sounds, powerups and rider) under the inactive templates holder
	public static GameObject Ball(string name, Transform templates)
	{
		GameObject ball = Build.Obj(name, templates, typeof(Rigidbody), typeof(SphereCollider), typeof(RockSound), typeof(SplineRock), typeof(RockCharacter));
		Build.Obj("Ball", ball.transform, typeof(MeshRenderer));
		ball.GetComponent<Rigidbody>().drag = 0.2f;
		SplineRock rock = ball.GetComponent<SplineRock>();
		rock.speedEffect = Build.Obj("SpeedEffect", ball.transform).transform;
		rock.speedEffect.gameObject.SetActive(false);
		rock.extraGravity = 30;
		rock.recoverBoost = new Vector3(20, 5, 0);
		rock.bumpForces = new float[] { 8f };
		rock.bumpEffects = new Transform[] { Build.Obj("BumpEffect", templates, typeof(ParticleEmitter)).transform };
		RockSound sound = ball.GetComponent<RockSound>();
		sound.fallingSound = Build.Clip("rock_falling", 1.5f);
		sound.landingSound = new AudioClip[] { Build.Clip("rock_landing", 0.3f) };
		ball.GetComponent<PowerupHolder>().powerupEffectPrefabs = new Transform[] {
			Build.Obj("SpeedBoostEffect", templates).transform, Build.Obj("HighJumpEffect", templates).transform,
			Build.Obj("BlasterBullet", templates).transform };

		GameObject rider = Build.Obj(name + "Rider", templates, typeof(Animation));
		Build.Obj("Body", rider.transform, typeof(SkinnedMeshRenderer));
		Animation anim = rider.GetComponent<Animation>();
		foreach (string clipName in riderClips) {
			bool loop = clipName.Contains("loop") || clipName == "idle" || clipName == "run" || clipName == "jump_fly";
			AnimationClip clip = new AnimationClip { name = clipName };
			clip.SetCurve("", typeof(Transform), "localPosition.y", new AnimationCurve(new Keyframe(0, 0), new Keyframe(loop ? 1f : 0.5f, 0)));
			if (loop) clip.wrapMode = WrapMode.Loop;
			anim.AddClip(clip, clipName);
		}
		ball.GetComponent<RockCharacter>().characterPrefab = rider.transform;
		return ball;
	}

	// the level objects along the track from the spawn point (the ball runs along +x on a ground whose top is at
	// spawn.y - 1): a pit with a kill zone, a ramp and its trigger, rows of obstacles, a wall, a laser and a wave in the
	// left lane (+z), the powerups and a bumper in the right lane (-z), the jailer, and the contact delivery
	public static void Level(Vector3 spawn)
	{
		Build.Obj("Contacts", null, typeof(Contacts), typeof(BallTrace));
		SplineRockCam cam = GameObject.Find("Main Camera").GetComponent<SplineRockCam>();
		cam.minZ = -10; // the camera keeps within the track's width
		cam.maxZ = 10;
		Vector3 ground = spawn - Vector3.up;
		Vector3 left = new Vector3(0, 0, 5), right = new Vector3(0, 0, -5);

		GameObject ramp = Box("Ramp", ground + new Vector3(20, -0.5f, 0) + right * 2, new Vector3(6, 1, 4), typeof(RampMover));
		RampMover mover = ramp.GetComponent<RampMover>();
		mover.target = new Vector3(0, 3, 0);
		mover.animTime = 2f;
		mover.animType = RampMover.AnimType.PingPong;
		mover.animCurve = TimeCurve.Sin;
		mover.moveLoop = Build.Clip("ramp_move", 1f);
		GameObject trigger = Box("RampTrigger", ground + new Vector3(15, 1, 0), new Vector3(2, 4, 20), typeof(Trigger));
		trigger.GetComponent<Collider>().isTrigger = true;
		trigger.transform.parent = ramp.transform;

		Box("Wall", ground + new Vector3(40, 1.5f, 0) + left, new Vector3(2, 3, 4));
		Box("Laser", ground + new Vector3(70, 1.5f, 0) + left, new Vector3(1, 3, 4));
		Transform wave = Build.Obj("Wave", null).transform;
		Box("Crest", ground + new Vector3(100, 1.5f, 0) + left, new Vector3(2, 3, 4)).transform.parent = Build.Obj("Water", wave).transform;
		Pickup(Powerup.SpeedBoost, ground + new Vector3(50, 1, 0) + right);
		Pickup(Powerup.HighJump, ground + new Vector3(65, 1, 0) + right);
		Pickup(Powerup.Blaster, ground + new Vector3(80, 1, 0) + right);
		Box("Bumper", ground + new Vector3(120, 1.5f, 0) + right, new Vector3(2, 3, 4), typeof(Bumper));
		Box("Pit", ground + new Vector3(0, -20, 0), new Vector3(4000, 2, 4000), typeof(KillZone)).GetComponent<Collider>().isTrigger = true;

		Transform templates = Build.Obj("TrackTemplates", null).transform;
		templates.gameObject.SetActive(false);
		GameObject crate = Box("Crate", Vector3.zero, Vector3.one, typeof(Rigidbody), typeof(CollisionDetect));
		crate.GetComponent<Rigidbody>().mass = 0.2f;
		crate.transform.parent = templates;
		GameObject block = Box("Block", Vector3.zero, new Vector3(1, 2, 1));
		block.transform.parent = templates;
		RandomTrackSpawner track = Build.Obj("TrackSpawner", null, typeof(RandomTrackSpawner)).GetComponent<RandomTrackSpawner>();
		track.obstacles = new Transform[] { crate.transform };
		track.blockingObstacles = new Transform[] { block.transform };
		track.startDistance = spawn.x + 130;
		track.spacing = 15;
		track.numLanes = 3;
		track.laneSpacing = 5;
		track.minObstacles = 1;
		track.maxObstacles = 3;
		track.maxBlocking = 2; // at most one blocking obstacle a row
		track.numberOfObstaclesAheadToSpawn = 3;

		JailerBehavior jailer = Build.Obj("Jailer", null, typeof(JailerBehavior)).GetComponent<JailerBehavior>();
		jailer.offset = new Vector3(6, 2, 0); // in front of the camera, then up and away
		jailer.offset2 = new Vector3(6, 20, 0);
		GameObject sparkle = Build.Obj("GoalSparkle", null, typeof(ParticleEmitter), typeof(DelayedEmitterStart));
		sparkle.GetComponent<DelayedEmitterStart>().delay = 1f;
	}

	static GameObject Box(string name, Vector3 position, Vector3 size, params System.Type[] components)
	{
		GameObject go = Build.Obj(name, null, components);
		go.transform.position = position;
		Build.Add<BoxCollider>(go).size = size;
		return go;
	}

	static void Pickup(Powerup powerup, Vector3 position)
	{
		GameObject go = Box(powerup + "Pickup", position, new Vector3(1, 2, 4), typeof(PowerupPickup));
		go.GetComponent<Collider>().isTrigger = true;
		go.GetComponent<PowerupPickup>().powerup = powerup;
	}
}

// the example's window on the level: each player's position, velocity, rider animation and state, printed once a
// second of game time and whenever the animation changes, and a moving ramp's height
public class BallTrace : MonoBehaviour
{
	string[] anims = new string[2];
	float next;

	void Update()
	{
		foreach (RampMover ramp in FindObjectsOfType(typeof(RampMover)))
			if (Time.time >= next && ramp.GetComponentInChildren<Trigger>().triggered)
				Debug.Log(ramp.name + " at height " + ramp.transform.position.y.ToString("F2") + (ramp.audio != null && ramp.audio.isPlaying ? ", playing " + ramp.audio.clip.name : ""));
		var players = SplineRockSpawner.GetSpawnedPlayers();
		for (int i = 0; players != null && i < players.Count; i++) {
			SplineRock rock = players[i];
			if (rock.body == null) continue; // not started yet
			string anim = rock.GetComponent<RockCharacter>().curAnim;
			if (anim == anims[i] && Time.time < next) continue;
			anims[i] = anim;
			Debug.Log(rock.name + " at " + rock.transform.position + " velocity " + rock.velocity + " rider " + anim
				+ (rock.speedEffect.gameObject.activeSelf ? " speed effect" : "") + (rock.stunned ? " stunned" : "")
				+ (rock.invincible ? " invincible" : "") + (rock.powerup.activePowerup != Powerup.None ? " " + rock.powerup.activePowerup : "")
				+ (rock.powerup.bullets.Count > 0 ? " bullets " + rock.powerup.bullets.Count : ""));
		}
		if (Time.time >= next) next = Time.time + 1;
	}
}

// the scene's own glue, which the game's scenes held: a ball falling into it falls to its death
public class KillZone : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		SplineRock rock = other.GetComponent<SplineRock>();
		if (rock == null) return;
		GeneratedPlugin.DebugLog(rock.name + " falls to its death at " + rock.transform.position);
		rock.FallToDeath();
	}
}

// a powerup the ball picks up as it rolls through
public class PowerupPickup : MonoBehaviour
{
	public Powerup powerup;

	void OnTriggerEnter(Collider other)
	{
		SplineRock rock = other.GetComponent<SplineRock>();
		if (rock == null) return;
		rock.powerup.activePowerup = powerup;
		GeneratedPlugin.DebugLog("Powerup " + powerup);
	}
}
