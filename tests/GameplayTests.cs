using System.Linq;
using UnityEngine;
using Xunit;

// Gameplay: the ball, its rider and camera, the level objects and the input layer, in the example's level
// scene (its contacts delivered by the example's Contacts) or in a small scene of their own.
public class GameplayTests : GameTest
{
	public override void Dispose()
	{
		GUIMainScreen.isTwoPlayer = false;
		SplineRock.controlType = SplineRock.ControlType.OneTouch;
		GreenThrottle.controllersConnected = 0;
		GreenThrottle.SetKey(0, 0, false);
		InputEx.ClearInput();
		base.Dispose();
	}

	// the example's boot, then Level1 until its run starts (after the countdown)
	static SplineRock Play(bool twoPlayer = false, System.Action inShell = null)
	{
		Boot();
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Shell", 600));
		GUIMainScreen.isTwoPlayer = twoPlayer;
		inShell?.Invoke();
		GameData.instance.LoadLevel("Level1");
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Level1" && GameData.instance.curLevelData.state == LevelState.Running, 600));
		return SplineRock.instance;
	}

	// moves a level object (or a copy of a template) dx ahead of the ball, in its lane
	static GameObject Ahead(string name, SplineRock rock, float dx)
	{
		GameObject go = GameObject.Find(name) ?? Pool.Instantiate(Resources.FindObjectsOfTypeAll(typeof(CollisionDetect)).Cast<CollisionDetect>().First(c => c.name == name).transform, Vector3.zero, Quaternion.identity).gameObject;
		Vector3 p = rock.transform.position;
		go.transform.position = new Vector3(p.x + dx, go.GetComponent<Collider>().bounds.extents.y, p.z);
		return go;
	}

	static void Near(float expected, float actual, float tolerance)
	{
		Assert.InRange(actual, expected - tolerance, expected + tolerance);
	}

	// runs frames until the ball's velocity along x turns negative; its last forward speed
	static float UntilKnockedBack(SplineRock rock)
	{
		float speed = 0;
		Assert.True(FramesUntil(() => { if (rock.velocity.x > 0) speed = rock.velocity.x; return rock.velocity.x < 0; }, 60));
		return speed;
	}

	static void Hold(KeyCode key, int frames)
	{
		Host.SetKey(key, true);
		Host.Frames(frames);
		Host.SetKey(key, false);
		Host.Frame();
	}

	[Fact]
	public void TheEquippedSkinSpawnsAtTheSpawnPointAndTheCameraFollows()
	{
		SplineRock rock = Play(false, () => EquipmentManager.instance.SetSlot(6001, 337697514));
		Assert.Equal("GojiRock(Clone)", rock.name);
		Assert.True((new Vector3(0, 0.5f, 0) - rock.transform.position).magnitude < 0.05f); // on the ground at the spawn point
		SplineRockCam cam = Camera.main.GetComponent<SplineRockCam>();
		Assert.Same(rock.transform, cam.target);
		Assert.True(FramesUntil(() => rock.transform.position.x > 20, 600));
		Assert.Equal(rock.transform.position.x - 5, Camera.main.transform.position.x, 0);
		Assert.Contains("about to Instantiate GojiRock", log.ToString());
	}

	[Fact]
	public void TwoPlayersSpawnApartWithASplitScreenAndAHudCameraEach()
	{
		SplineRock rock = Play(true);
		var players = SplineRockSpawner.GetSpawnedPlayers();
		Assert.Equal(2, players.Count);
		Assert.Equal("GojiRock(Clone)", players[1].name);
		Assert.Equal(1, players[1].controlIndex);
		Assert.Equal(4f, players[0].transform.position.z - players[1].transform.position.z, 1);
		var cams = SplineRockSpawner.instance.cams;
		Assert.Equal(new Rect(0, 0, 0.5f, 1), cams[0].camera.rect);
		Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), cams[1].camera.rect);
		Assert.Same(players[1].transform, cams[1].target);
		Assert.Equal(1 << 11, GameObject.Find("HudCam_Player1").camera.cullingMask);
		Assert.NotNull(GameObject.Find("HudCam_Player2"));
		// the cameras started on two points, not one
		Assert.Equal(2f, GameObject.Find("SpawnPoint1").transform.position.z, 3);
		Assert.Equal(-2f, GameObject.Find("SpawnPoint2").transform.position.z, 3);
	}

	[Fact]
	public void TheBallAcceleratesAlongXAndSteersWithKeysTouchAndGamepad()
	{
		SplineRock rock = Play();
		foreach (string side in new[] { "Wall", "Bumper", "Laser" }) GameObject.Find(side).SetActive(false);
		Host.Frames(30);
		float v1 = rock.velocity.x;
		Host.Frames(30);
		Assert.InRange(rock.velocity.x - v1, 3.5f, 5f); // forwardAccel 10 over half a second, less the drag
		Assert.Equal(0.5f, rock.transform.position.y, 1); // on the ground
		Assert.False(rock.speedEffect.gameObject.activeSelf);

		Hold(KeyCode.A, 10);
		Assert.True(rock.velocity.z > 5);
		Hold(KeyCode.D, 20);
		Assert.True(rock.velocity.z < -5);

		// a touch right of the ball steers right (-z), the gamepad's stick left
		Input.multiTouchEnabled = false;
		Vector3 ball = Camera.main.WorldToScreenPoint(rock.transform.position);
		Host.mousePosition = ball + new Vector3(150, 0, 0);
		float z = rock.velocity.z;
		Host.SetMouseButton(0, true);
		Host.Frames(10);
		Host.SetMouseButton(0, false);
		Assert.True(rock.velocity.z < z - 3);
		GreenThrottle.controllersConnected = 1;
		GreenThrottle.SetAxis(0, 0, 0, 0.8f);
		z = rock.velocity.z;
		Host.Frames(10);
		Assert.True(rock.velocity.z > z + 3);
		GreenThrottle.SetAxis(0, 0, 0, 0f);
		// tilting an iPhone right
		Host.platform = RuntimePlatform.IPhonePlayer;
		SplineRock.controlType = SplineRock.ControlType.Tilt;
		Host.acceleration = new Vector3(0, -0.3f, 0);
		z = rock.velocity.z;
		Host.Frames(10);
		Assert.True(rock.velocity.z < z - 3);
		SplineRock.controlType = SplineRock.ControlType.OneTouch;

		Assert.True(FramesUntil(() => rock.speedEffect.gameObject.activeSelf, 300)); // above speedEffectSpeed
	}

	[Fact]
	public void TheBallJumpsOnlyOnTheGroundAndTheCameraSmoothsTheHeight()
	{
		SplineRock rock = Play();
		Camera.main.GetComponent<SplineRockCam>().cameraLag = true;
		Host.Frames(30);
		float cameraHeight = Camera.main.transform.position.y;
		Host.SetKey(KeyCode.W, true);
		Host.Frames(3);
		Assert.InRange(rock.velocity.y, 15f, 20f); // jumpForce 20, less gravity
		Host.SetKey(KeyCode.W, false);
		Host.Frames(20);
		Assert.False(rock.groundContact);
		float vy = rock.velocity.y;
		Hold(KeyCode.W, 3); // in the air: no second jump
		Assert.True(rock.velocity.y < vy);
		Assert.True(rock.transform.position.y - Camera.main.transform.position.y > 1); // the camera lags the height
		Assert.True(Camera.main.transform.position.y > cameraHeight + 0.5f); // and follows it, with the lag on too
		// A and D together, a swipe up and the gamepad's key jump as well
		System.Action[] jumps = {
			() => { Host.SetKey(KeyCode.A, true); Host.SetKey(KeyCode.D, true); Host.Frames(2); Host.SetKey(KeyCode.A, false); Host.SetKey(KeyCode.D, false); },
			() => {
				Input.multiTouchEnabled = false;
				Vector3 at = Camera.main.WorldToScreenPoint(rock.transform.position);
				Host.mousePosition = at;
				Host.SetMouseButton(0, true);
				Host.Frames(2);
				Host.mousePosition = at + new Vector3(0, 60, 0);
				Host.Frames(2);
				Host.SetMouseButton(0, false);
				Host.Frames(2);
			},
			() => { GreenThrottle.controllersConnected = 1; GreenThrottle.SetKey(0, 0, true); Host.Frames(2); GreenThrottle.SetKey(0, 0, false); } };
		foreach (System.Action jump in jumps) {
			Assert.True(FramesUntil(() => rock.groundContact && rock.transform.position.y < 0.6f, 300));
			Host.Frames(20);
			jump();
			Assert.True(rock.velocity.y > 10);
		}
	}

	[Fact]
	public void AWallKnocksBackStunsShakesShowsQuickRecoveryThenTheInvincibleBallSmashesObstacles()
	{
		SplineRock rock = Play();
		Host.Frames(300); // far enough along that the knockback leaves it ahead of the start
		float height = Camera.main.transform.position.y;
		GameObject wall = Ahead("Wall", rock, 3);
		float speed = UntilKnockedBack(rock);
		Assert.True(rock.stunned);
		Near(-5 - speed * 1.5f, rock.velocity.x, 0.6f); // bonkMinimum + lastVelocity * bonkAmplify
		Assert.True(GUIHudScreen.instance[0].quickRecoveryScreen.activeSelf);
		float shake = 0;
		for (int i = 0; i < 10; i++) { Host.Frame(); shake = Mathf.Max(shake, Camera.main.transform.position.y - height); }
		Assert.True(shake > 0.5f);
		Hold(KeyCode.W, 3); // stunned: no jump
		Assert.True(rock.velocity.y < 1);

		Assert.True(FramesUntil(() => rock.invincible, 120));
		Assert.False(rock.stunned);
		Host.Frames(3);
		Assert.True(rock.invincible && rock.transform.position.x > 0);
		wall.SetActive(false);
		GameObject crate = Ahead("Crate", rock, 3 * Mathf.Sign(rock.velocity.x));
		Assert.True(FramesUntil(() => !crate.activeSelf, 120));
		Assert.Equal(1, GameData.instance.curLevelData.destruction[0]);
	}

	[Theory]
	[InlineData("Laser", "Enemy Bonk!")]
	[InlineData("Crest", "Wave Bonk!")]
	public void ALaserOrAWaveKnocksTheBallBackAndStunsIt(string obstacle, string message)
	{
		SplineRock rock = Play();
		Host.Frames(30);
		Ahead(obstacle, rock, 3);
		Assert.True(FramesUntil(() => rock.stunned, 60));
		Assert.Contains(message, log.ToString());
		Assert.True(rock.velocity.x < -20);
		Assert.True(FramesUntil(() => rock.invincible, 240));
	}

	[Fact]
	public void ABumperSetsTheVelocityThroughBumpAndALooseObstacleIsKickedForward()
	{
		SplineRock rock = Play();
		Host.Frames(60);
		Ahead("Bumper", rock, 3);
		float speed = UntilKnockedBack(rock);
		Assert.False(rock.stunned);
		Near(-speed - 20, rock.velocity.x, 0.6f); // reflected, plus the bumper's strength

		GameObject.Find("Bumper").SetActive(false);
		Assert.True(FramesUntil(() => rock.velocity.x > 5, 300));
		GameObject crate = Ahead("Crate", rock, 3);
		Assert.True(FramesUntil(() => crate.rigidbody.velocity.x > 0, 60));
		Assert.True(crate.rigidbody.velocity.x > rock.velocity.x);
		Assert.True(crate.activeSelf);
		Assert.False(rock.stunned);
	}

	[Fact]
	public void AFallToDeathPlaysTheFallingSoundAndRespawnsAtTheBestPoint()
	{
		SplineRock rock = Play();
		rock.SetPosition(new Vector3(460, 1, 0)); // past the goal (440) the ground goes on
		Assert.False(FramesUntil(() => rock.fallingToDeath, 120));
		rock.SetPosition(new Vector3(460, 1, 15)); // off the ground's side
		Assert.True(FramesUntil(() => rock.fallingToDeath, 300)); // into the pit's kill zone
		Assert.Contains(Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>(), a => a.isPlaying && a.clip != null && a.clip.name == "rock_falling");
		Assert.True(FramesUntil(() => rock.rigidbody.isKinematic, 200));
		Assert.Equal(new Vector3(300, 1, 0), rock.transform.position); // RespawnPoint3, the nearest behind
		Assert.True(FramesUntil(() => !rock.fallingToDeath, 60));
		Assert.Equal(-5f, rock.velocity.y, 1);
	}

	[Fact]
	public void PowerupsAndHudItemsActOnTheBallAndUpgradesComeFromTheInventory()
	{
		SplineRock rock = Play(false, () => InventoryManager.instance.SetItemCount(6101, 1)); // Iron Skin level 1
		Assert.True(rock.ironSkin);
		Assert.False(rock.slowClock);

		Host.Frames(10);
		Ahead("SpeedBoostPickup", rock, 1);
		Assert.True(FramesUntil(() => rock.powerup.activePowerup == Powerup.SpeedBoost, 60));
		float v = rock.velocity.x;
		Host.Frames(30);
		Assert.InRange(rock.velocity.x - v, 8f, 10f); // forwardAccel + powerupAccel over half a second

		Ahead("HighJumpPickup", rock, 2);
		Assert.True(FramesUntil(() => rock.powerup.activePowerup == Powerup.HighJump, 60));
		Hold(KeyCode.W, 2);
		Assert.True(rock.velocity.y > 30); // jumpForce * powerUpJumpMultiplier
		Assert.True(FramesUntil(() => rock.groundContact && rock.transform.position.y < 0.6f, 600));

		Ahead("BlasterPickup", rock, 2);
		Assert.True(FramesUntil(() => rock.powerup.activePowerup == Powerup.Blaster, 60));
		Host.Frames(60);
		Assert.InRange(rock.powerup.bullets.Count, 3, 4); // one each blasterRate (0.3 s)
		Assert.Equal(1.12f, Mathf.Abs(rock.powerup.bullets[0].position.z - rock.powerup.bullets[1].position.z), 2);
		rock.DeactivatePowerup();
		Assert.Empty(rock.powerup.bullets);

		// the HUD's items, through their buttons (clicked as MUISystem delivers it: the login's dialogs may cover them)
		GUIHudScreen hud = GUIHudScreen.instance[0];
		foreach (GameObject item in new[] { hud.jailKeyScreen, hud.prismGlassesScreen, hud.secondChanceScreen, hud.quickRecoveryScreen })
			item.GetComponentsInChildren<MUIButton>(true)[0].DoEvent(MUIEvent.Click);
		Assert.Equal(2, rock.jailKeyBonus);
		Assert.Equal(2, rock.prismGlassesBonus);
		Assert.True(rock.secondChance);
		Host.Frames(2);
		Assert.Contains("Quick Recover", log.ToString());
		Assert.True(rock.velocity.x > 15); // recoverBoost (20, 5, 0), less a step of the forces
	}

	[Fact]
	public void TheRiderAnimatesRunJumpLandWinAndTurnsIntoTheBallAtSpeed()
	{
		SplineRock rock = Play();
		RockCharacter rider = rock.GetComponent<RockCharacter>();
		Assert.Equal("idle", rider.curAnim);
		Assert.True(FramesUntil(() => rider.curAnim == "intro", 60));
		Assert.True(FramesUntil(() => rider.curAnim == "run", 120));
		Hold(KeyCode.W, 2);
		Assert.Equal("jump", rider.curAnim);
		Assert.True(FramesUntil(() => rider.curAnim == "land", 200));
		Renderer body = Object.FindObjectsOfType(typeof(SkinnedMeshRenderer)).Cast<Renderer>().Single();
		Assert.True(body.enabled);
		Assert.True(FramesUntil(() => rider.drawBall, 400)); // ball mode above runAnimBallSpeed
		Host.Frame();
		Assert.False(body.enabled);
		Assert.True(rock.GetComponentInChildren<MeshRenderer>().enabled);

		GameData.instance.curLevelData.victory = true;
		GameData.instance.curLevelData.state = LevelState.Complete;
		Host.Frame();
		Assert.Equal("victory_start", rider.curAnim);
		Assert.True(FramesUntil(() => rider.curAnim.StartsWith("victory_loop"), 120));
	}

	[Fact]
	public void TheRampMovesWhenThePlayerEntersItsTriggerWithItsSound()
	{
		SplineRock rock = Play();
		GameObject ramp = GameObject.Find("Ramp");
		float y = ramp.transform.position.y;
		Host.Frames(30);
		Assert.Equal(y, ramp.transform.position.y);
		Assert.True(FramesUntil(() => ramp.GetComponentInChildren<Trigger>().triggered, 300));
		Host.Frames(60);
		Assert.InRange(ramp.transform.position.y, y + 0.5f, y + 3);
		Assert.True(ramp.audio.isPlaying);
		Assert.Equal("ramp_move", ramp.audio.clip.name);
	}

	// a RampMover whose trigger has fired, its sound played from another object
	static RampMover Ramp(RampMover.AnimType type)
	{
		GameObject go = Build.Obj("Ramp" + type, null, typeof(AudioSource), typeof(RampMover));
		Build.Obj("Trigger", go.transform, typeof(Trigger)).GetComponent<Trigger>().triggered = true;
		RampMover ramp = go.GetComponent<RampMover>();
		ramp.target = new Vector3(0, 10, 0);
		ramp.animTime = 1;
		ramp.animType = type;
		ramp.moveLoop = Build.Clip("loop", 1);
		ramp.objToPlaySound = Build.Obj("Speaker", null);
		return ramp;
	}

	[Fact]
	public void RampMoverLoopsPingPongsOrPlaysOnce()
	{
		RampMover loop = Ramp(RampMover.AnimType.Loop), ping = Ramp(RampMover.AnimType.PingPong), once = Ramp(RampMover.AnimType.PlayOnce);
		ping.animCurve = TimeCurve.Squared;
		Host.Frames(30);
		Near(5f, loop.transform.position.y, 0.2f);
		Near(2.5f, ping.transform.position.y, 0.2f); // half way along the squared curve
		Assert.True(once.objToPlaySound.audio.isPlaying); // the sound plays on objToPlaySound
		Host.Frames(45);
		Near(2.5f, loop.transform.position.y, 0.2f); // started over
		Near(10f, once.transform.position.y, 0.01f);
		Assert.False(once.objToPlaySound.audio.isPlaying);
		Assert.InRange(ping.transform.position.y, 5f, 10f); // on its way back
		Host.Frames(45);
		Assert.True(ping.transform.position.y < 1f);
	}

	[Fact]
	public void TheTrackSpawnerKeepsRowsAheadAndPoolsThoseBehind()
	{
		SplineRock rock = Play();
		// the rows' obstacles: loose crates and blocking ones
		System.Func<Collider[]> rows = () => Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().Where(c => c.name.EndsWith("(Clone)") && c.gameObject.layer == 0 && c.GetComponent<SplineRock>() == null).ToArray();
		Assert.All(rows(), c => Assert.InRange(c.transform.position.x, 130, 160));
		rock.SetPosition(new Vector3(250, 0.5f, -5));
		Host.Frames(10);
		float behind = Camera.main.transform.position.x - 5;
		Assert.All(rows(), c => Assert.True(c.transform.position.x >= behind));
		Assert.Contains(rows(), c => c.transform.position.x > 250);
		Assert.All(Object.FindObjectsOfType(typeof(CollisionDetect)).Cast<CollisionDetect>(), c => Assert.Equal("Crate", c.destroyHint.name));
	}

	[Fact]
	public void RespawnPointsRegisterWhileEnabledAndTheNearestBehindIsBest()
	{
		RespawnPointManager.startPoint = new Vector3(1, 2, 3);
		GameObject a = Build.Obj("A", null, typeof(RespawnPoint)), b = Build.Obj("B", null, typeof(RespawnPoint));
		a.transform.position = new Vector3(10, 0, 0);
		b.transform.position = new Vector3(20, 0, 0);
		Assert.Equal(2, RespawnPointManager.respawnPoints.Count);
		Assert.Equal(b.transform.position, RespawnPointManager.GetBestRespawnPoint(new Vector3(25, 0, 0)));
		Assert.Equal(a.transform.position, RespawnPointManager.GetBestRespawnPoint(new Vector3(19, 0, 0)));
		Assert.Equal(RespawnPointManager.startPoint, RespawnPointManager.GetBestRespawnPoint(new Vector3(5, 0, 0)));
		b.SetActive(false);
		Assert.Equal(a.transform.position, RespawnPointManager.GetBestRespawnPoint(new Vector3(25, 0, 0)));
	}

	[Fact]
	public void CollisionDetectTakesAHitBackToItsPoolCountedForThePlayer()
	{
		SplineRock rock = Play();
		GameObject crate = Ahead("Crate", rock, 30);
		crate.GetComponent<CollisionDetect>().TakeHit(1, rock.gameObject);
		Assert.False(crate.activeSelf);
		Assert.Equal(1, GameData.instance.curLevelData.destruction[0]);
		Assert.Same(crate, Ahead("Crate", rock, 30)); // handed back by the pool
		crate.GetComponent<CollisionDetect>().TakeHit(1, Build.Obj("NotAPlayer", null));
		Assert.False(crate.activeSelf);
		Assert.Equal(1, GameData.instance.curLevelData.destruction[0]);
	}

	[Fact]
	public void BumpReflectsTheIncomingVelocityAndAddsItsStrength()
	{
		Bumper bumper = Build.Obj("Bumper", null, typeof(Bumper)).GetComponent<Bumper>();
		ContactPoint contact = new ContactPoint(Vector3.zero, Vector3.forward, null, null);
		Assert.Equal(new Vector3(3, 0, 24), bumper.Bump(contact, new Vector3(3, 0, -4), null));
		Assert.Equal(new Vector3(3, 0, 24), bumper.Bump(contact, new Vector3(3, 0, 4), null)); // already leaving: kept
	}

	[Fact]
	public void TheJailerFliesInWaitsAndFliesOut()
	{
		Camera cam = Build.Obj("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(100, 0, 0);
		JailerBehavior jailer = Build.Obj("Jailer", null, typeof(JailerBehavior)).GetComponent<JailerBehavior>();
		jailer.transform.position = new Vector3(100, 0, 10);
		jailer.offset = new Vector3(0, 0, 5);
		jailer.offset2 = new Vector3(0, 20, 5);
		Host.Frames(15); // 0.25 s of the 0.5 s fly-in
		Near(7.5f, jailer.transform.position.z, 0.3f);
		Assert.True(jailer.transform.localScale.x < 0.6f);
		Host.Frames(60);
		Assert.Equal(new Vector3(100, 0, 5), jailer.transform.position); // the camera's position + offset, for 5 s
		Host.Frames(264); // 0.5 + 5 + 0.15 s: half way out
		Assert.InRange(jailer.transform.position.y, 6f, 14f);
	}

	[Fact]
	public void TheOlderRockIsPushedByAlternatingArrowsTurnsJumpsAndExplodesWhatItHits()
	{
		Input.multiTouchEnabled = false;
		Build.Obj("Contacts", null, typeof(Contacts));
		Build.Obj("Main Camera", null, typeof(Camera), typeof(SplineRockCam)).tag = "MainCamera";
		GameObject ground = Build.Obj("Ground", null, typeof(BoxCollider));
		ground.GetComponent<BoxCollider>().size = new Vector3(200, 1, 200);
		ground.transform.position = new Vector3(0, -0.5f, 0);
		GameObject go = Build.Obj("Rock", null, typeof(Rigidbody), typeof(SphereCollider), typeof(Rock), typeof(RockInput));
		go.transform.position = new Vector3(0, 0.5f, 0);
		go.transform.rotation = Quaternion.LookRotation(Vector3.right);
		Rock rock = go.GetComponent<Rock>();
		rock.jumpForce = 500;
		Host.Frames(5);
		Assert.Same(go.transform, Camera.main.GetComponent<SplineRockCam>().target);

		Hold(KeyCode.LeftArrow, 1);
		Host.Frames(20);
		float v = rock.velocity.x;
		Assert.True(v > 0.5f);
		Hold(KeyCode.LeftArrow, 1); // the same arrow again: no push
		Host.Frames(20);
		Assert.Equal(v, rock.velocity.x, 2);
		Hold(KeyCode.RightArrow, 1);
		Host.Frames(20);
		Assert.True(rock.velocity.x > v + 0.5f);

		Hold(KeyCode.D, 30); // turns right: forward swings from +x towards -z
		Assert.True(rock.GetGroundForward().z < -0.3f);
		Host.SetKey(KeyCode.A, true);
		Host.SetKey(KeyCode.D, true);
		Host.Frames(3);
		Assert.True(rock.velocity.y > 5);
		Host.SetKey(KeyCode.A, false);
		Host.SetKey(KeyCode.D, false);

		// rolling backwards it turns round
		Assert.True(FramesUntil(() => go.transform.position.y < 0.51f, 200)); // landed
		go.rigidbody.velocity = -5 * rock.GetGroundForward();
		Host.Frames(2);
		Assert.True(Vector3.Dot(rock.velocity, rock.GetGroundForward()) > 0);

		GameObject box = Build.Obj("Box", null, typeof(Rigidbody), typeof(BoxCollider));
		box.rigidbody.useGravity = false;
		box.transform.position = go.transform.position + rock.velocity.normalized * 1.2f;
		Assert.True(FramesUntil(() => rock.bonkObj == box, 60));
		Assert.True(Vector3.Dot(box.rigidbody.velocity, rock.GetGroundForward()) > 2); // pushed away
		go.SendMessage("OnCollisionExit", new Collision(ground.collider, Vector3.zero)); // leaving another object
		Assert.Same(box, rock.bonkObj);
		Assert.True(FramesUntil(() => rock.bonkObj == null, 60)); // cleared when the box is left
	}

	[Fact]
	public void InjectedKeysAreDownInTheirFrameOnlyAndTheirReleaseIsReported()
	{
		Host.Frame();
		InputEx.UpdateInput();
		InputEx.SendKeyDown(KeyCode.K);
		Assert.True(InputEx.GetKeyDown(KeyCode.K) && InputEx.GetKey(KeyCode.K));
		Host.Frame();
		InputEx.UpdateInput();
		Assert.False(InputEx.GetKeyDown(KeyCode.K));
		Assert.True(InputEx.GetKey(KeyCode.K));
		InputEx.SendKeyUp(KeyCode.K);
		Assert.True(InputEx.GetKeyUp(KeyCode.K));
		Assert.False(InputEx.GetKey(KeyCode.K));
		Host.Frame();
		InputEx.UpdateInput();
		Assert.False(InputEx.GetKeyUp(KeyCode.K));
		// injected buttons the same way
		InputEx.SendButtonDown("Fire3");
		Assert.True(InputEx.GetButtonDown("Fire3") && InputEx.GetButton("Fire3"));
		// a virtual stick reads a partial tilt of its axes as it is
		var sticks = (System.Collections.Generic.List<VirtualStick>)typeof(InputEx).GetField("sticks", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		sticks.Add(new VirtualStick { xAxis = "Stick X", yAxis = "Stick Y" });
		Host.SetAxis("Stick X", 0.3f);
		Host.Frame();
		InputEx.UpdateInput();
		Assert.Equal(0.3f, InputEx.GetAxis("Stick X"), 3);
		InputEx.ClearVirtualSticks();
	}

	[Fact]
	public void TheMouseIsTouchZeroUnlessTheUiConsumesIt()
	{
		Boot();
		FramesUntil(() => Application.loadedLevelName == "Shell" && GUIMainScreen.instance.gameObject.activeSelf, 600);
		Input.multiTouchEnabled = false;
		Host.mousePosition = new Vector3(900, 50, 0); // over no UI element
		Host.SetMouseButton(0, true);
		Host.Frame();
		Assert.True(InputEx.GetMouseButtonDown(0) && InputEx.GetTouchPressed(0));
		Assert.Equal(new Vector2(900, 50), InputEx.GetTouchPos(0));
		Host.SetMouseButton(0, false);
		Host.Frame();
		Assert.True(InputEx.GetMouseButtonUp(0) && InputEx.GetTouchUp(0));

		// pressed over a draggable element (a list, a slider), the UI takes the mouse
		GameObject list = Build.Element("List", null, 0, 0, -50, 400, 300, typeof(MUIElement));
		list.GetComponent<MUIElement>().inputFlags = MUIElement.MUIInputFlags.Draggable;
		Host.mousePosition = MUISystem.instance.camera.WorldToScreenPoint(list.collider.bounds.center);
		Host.Frame();
		Host.SetMouseButton(0, true);
		Host.Frames(2);
		Assert.False(InputEx.GetMouseButton(0));
		Assert.True(InputEx.GetTouchPressed(0));
		Host.SetMouseButton(0, false);
		Host.Frame();
	}

	[Fact]
	public void MouseLookTurnsItsObjectAndDelayedEmitterStartsAfterItsDelay()
	{
		MouseLook look = Build.Obj("Look", null, typeof(MouseLook)).GetComponent<MouseLook>();
		look.axes = MouseLook.RotationAxes.MouseX;
		GameObject fx = null;
		Host.Defer(() => {
			fx = Build.Obj("Fx", null, typeof(ParticleEmitter), typeof(DelayedEmitterStart));
			fx.GetComponent<DelayedEmitterStart>().delay = 1;
		});
		Host.SetAxis("Mouse X", 2);
		Host.Frames(3);
		Assert.Equal(90f, look.transform.localEulerAngles.y, 1); // 2 * 15 degrees a frame
		Assert.False(fx.particleEmitter.emit);
		Host.Frames(60);
		Assert.True(fx.particleEmitter.emit);
	}
}
