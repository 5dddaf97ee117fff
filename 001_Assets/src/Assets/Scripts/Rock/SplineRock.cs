/*
 * Drives a player-controlled rolling rock along a track that runs along world +X. Update reads
 * keys, buttons, touches, device tilt or a controller axis into flags, and runs the stun, bump,
 * invincibility and fall-to-death timers. FixedUpdate turns those flags into forces. It also moves
 * forward speed above a threshold into a banked value, handles jumps, steering and damping of
 * sideways rocking, and then clears the one-step input flags. The collision callbacks set bumper,
 * wave, laser and bonk flags and keep a list of ground objects; the three bonk methods in
 * FixedUpdate turn those flags into knockback and stun. HUD events switch on bonuses and a
 * quick-recovery velocity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Unity adds these components whenever this one is added, so the GetComponent&lt;PowerupHolder&gt;
/// call in Start finds one.
/// </summary>
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(PowerupHolder))]

public class SplineRock : MonoBehaviour
{
	/// <summary>
	/// Inventory item ids checked in OnEnable; an upgrade level above zero for an id switches on
	/// the matching bonus field.
	/// </summary>
	private const int SCORE_MULTIPLIER_ID = 1758047074;

	private const int SLOW_CLOCK_ID = 1864735655;

	private const int IRON_SKIN_ID = 861820905;

	private const int MAGNET_BOOST_ID = 360221646;

	/// <summary>
	/// NumTypes is the last member, so its value, 3, equals the number of control modes listed
	/// before it.
	/// </summary>
	public enum ControlType
	{
		OneTouch,
		Tilt,
		ArrowButtons,
		NumTypes
	}
	
	/// <summary>
	/// Device Y acceleration whose magnitude is 0.1 or less steers neither way in tilt mode.
	/// </summary>
	private static float dead_zone_size = 0.1f;
	/// <summary>
	/// Width of extra acceleration past the dead zone over which tilt steering strength rises from
	/// 0 to 1. It is static, so all instances share it, and Start overwrites it from PlayerPrefs.
	/// </summary>
	public static float tiltRange = 0.1f;
	
	public const float MIN_TILT = 0.05f;
	/// <summary>
	/// In GetInput, a controller axis beyond plus or minus this value steers, and the strength
	/// grows with the excess.
	/// </summary>
	public const float MAX_TILT = 0.25f;
	
	public static SplineRock instance;
	public bool debugStepText = false;
	private bool debugSpeedBoost = false;
	
	/// <summary>
	/// Set from the qualifying contact in OnCollisionEnter, or from the nearest downward ray hit
	/// while airborne. A positive x makes the forward pushes follow the slope instead of pushing
	/// flat.
	/// </summary>
	internal Vector3 groundContactNormal = Vector3.zero;
	
	public float blasterRate = 0.3f;
	
	public Transform ComboBonusIcon;

	internal Vector3 lastVelocity = Vector3.zero;
	
	private bool blasterRight;
	
	private Quaternion facing;
	internal Rigidbody body;
	private RockSound rockSound;

	public PowerupHolder powerup;
	internal float blasterTimer = 0;

	/// <summary>
	/// Set by GetInput during Update and consumed by FixedUpdate; jump, jumpPressed and stepPressed
	/// are cleared at the end of each physics step.
	/// </summary>
	private bool stepPressed, jump, jumpPressed;
	private bool left, right;
	private bool quickRecover;

	/// <summary>
	/// Selects this player's HUD in GUIHudScreen.instance and its controller in the axis and key
	/// reads.
	/// </summary>
	internal int controlIndex;
	
	internal bool isPaused;

	public ParticleEmitter touchEffects;
	public float touchEffectsSpeed = 5;

	public float powerUpJumpMultiplier = 2.0f;
	public float leftRightAccel = 50;
	public float leftRightTorque = 30;
	public float leftRightMaxVel = 30;
	public float forwardAccel = 10;
	public float powerupAccel = 10;
	public float jumpForce = 20;
	public Vector3 kickForce;
	public bool leftRightMode = true;
	
	internal bool jumped;

	private bool bonked;
	private bool bonk;
	internal bool enemyBonk;
	private bool waveBonk;
	private GameObject lastBumper;
	internal bool bumped;
	private Vector3 bonkedPosition = Vector3.zero;
	private Vector3 deathPosition = new Vector3(float.MaxValue, 0, 0); // no fall yet: it ends no invincibility
	private float bumpedTimer;
	public float bumpEndTime;
	/// <summary>
	/// DoJoggle sets this to 1; it is exposed for other components to read.
	/// </summary>
	internal float joggle;
	/// <summary>
	/// Time of the last joggle. Starting at 1 means the first joggle can happen only once Time.time
	/// reaches 1.5.
	/// </summary>
	private float joggleTimer = 1f;
    internal bool stunned;
	/// <summary>
	/// Replaced by enemyStunTime or bonkStunTime on each bonk, and zeroed when a stun ends.
	/// </summary>
	private float stunEndTime = 1.5f;
	public float enemyStunTime = 3f;
	public float bonkStunTime = 1.5f;
	internal float bonkTime;
	private float stunnedTimer;
	internal bool fallingToDeath;
	internal float fallToDeathTime;
	public float fallToDeathFallTime = 2.2f;
	public float fallToDeathRespawnPause = 0.5f;
	internal bool invincible;
	private float invincibleTimer;
	private float invincibleEndTime = 15f;
    internal bool canBounce;
	internal bool isBouncing;
	
	/// <summary>
	/// Together with groundContactExtraTime, this keeps groundContact true for 0.2 s after the rock
	/// leaves its last ground object.
	/// </summary>
	internal float lastGroundContactTime;
	internal Vector3 lastGroundContactPoint = Vector3.zero;
	public float groundContactExtraTime = 0.2f;
	/// <summary>
	/// A contact counts as ground when its normal's y exceeds cos(45°), about 0.707, so surfaces
	/// steeper than 45 degrees are not ground.
	/// </summary>
	public float groundContactAngle = 45;
	/// <summary>
	/// Distance to the nearest hit below the rock, ignoring CollisionDetect colliders. It is 10
	/// when nothing lies within 10 units, and is refreshed only while the ground list is empty.
	/// </summary>
	public float groundHeight;
	public Transform speedEffect;
	/// <summary>
	/// Objects the rock is standing on. They are added on entering contact and removed on exit, or
	/// when they are destroyed or deactivated.
	/// </summary>
	public List<GameObject> groundContactObjects = new List<GameObject>();
	public float runAnimStopSpeed = 0.75f;
	public float runAnimTopSpeed = 20;
	public float runAnimBallSpeed = 35;
	private Vector3 tangent;
	public float speedEffectSpeed = 40;
	internal GameObject bonkObj;
	
	public bool autoAccel;
	public bool continuousAccel;
	internal bool continuousAccelPressed;
	public bool fakeStep = true;
	public bool halfStep = true;
	public float slowStepUp = .88f;
	public float fastStepUp = .42f;
	public float slowStepDown = .6f;
	public float fastStepDown = .28f;
	public float stepKick = 5;
	public float stepKickTorque = 5;
	/// <summary>
	/// Divided by 2.2 in FixedUpdate, giving a threshold of about 454 units per second above which
	/// forward speed is banked.
	/// </summary>
	private float bankSpeedAt = 999;
	public float downhillBoost;
	public float extraGravity;
	public float powerupStepKick = 7.5f;
	public float powerupStepKickTorque = 7.5f;
	/// <summary>
	/// Forward speed taken off the body above the bank threshold and handed back when speed falls
	/// below it. It is capped at maxBankedSpeed / 2.2 and zeroed by every bonk.
	/// </summary>
	internal float bankedSpeed;
	private float powerupBankSpeedAt = 999;
	public float maxBankedSpeed;
	
	/// <summary>
	/// Evaluated at speed × 2.2. For example, speed 20 gives 44, which lies between the keys at 40
	/// (drag 4) and 60 (drag 14).
	/// </summary>
	public AnimationCurve dragAtSpeed = new AnimationCurve(new Keyframe(0, 0), new Keyframe(40, 4), new Keyframe(60, 14));

	private float bounceTimer = 0f;
	private float bounceSoundThreshold = .4f;
	internal Vector3 leftRightForce;
	public float bonkAmplify = 1.5f;
	private float bonkMinimum = 5;
	public Vector3 enemyKnockback = new Vector3(-40, 20, 0);
	
	/// <summary>
	/// Ascending impact thresholds; bumpEffects holds the effect for each tier at the same index.
	/// </summary>
	public float[] bumpForces;
	public Transform[] bumpEffects;
	
	public Transform footstepEffect;
	public Rect InputRect;

	private bool stepInput = false;
	private float stepTimer = 0;
	/// <summary>
	/// The steps list holds hold durations of the step button and unsteps holds release durations,
	/// each trimmed to the latest 10.
	/// </summary>
	private List<float> steps = new List<float>();
	private List<float> unsteps = new List<float>();
	private float lastStepTime = 0;
	private float nextStepTime = 0;
	private int lastGroundContactObjects = 0;
	private float lastCollisionTime = 0;
	private float collisionTimeThreshold = .5f;
	private bool oldLeftStick = false;

	public float tiltValue = 1;

	public float jumpDownTime = 0.05f;

	internal bool oldTouchPressed;
	internal float downTimer;
	internal bool touchDragActive;
	
	internal float timeSinceLastStep = 10f;
	internal float minTimeBetweenSteps = 1f;
	internal bool ironSkin;
	internal bool magnetBoost;
	internal bool secondChance;
	internal bool slowClock;
	internal float scoreMultiplierBonus = 1.0f;
	internal int jailKeyBonus = 1;
	internal int prismGlassesBonus = 1;
	public Vector3 recoverBoost;
	internal bool won;
	internal float spawnTime;
	public Vector3 velocity { get { return body.velocity; } }
	/// <summary>
	/// Forward velocity along tangent. Before the first FixedUpdate, tangent is zero, so this
	/// returns 0.
	/// </summary>
	public float speed { get { return Vector3.Dot(body.velocity, tangent); } }
	public float actualSpeed { get { return speed + bankedSpeed; } }
	/// <summary>
	/// True while touching a ground object, or within groundContactExtraTime after leaving the last
	/// one.
	/// </summary>
	public bool groundContact { get { return (groundContactObjects.Count > 0) || (Time.time - lastGroundContactTime) < groundContactExtraTime; } }
	
	internal Vector3 worldtouchPos = Vector3.zero;
	internal Vector2 screenTouchPos = Vector2.zero;
    private Vector3 deviceAccel;
    public static ControlType controlType = ControlType.OneTouch;
    /// <summary>
    /// The last per-frame movement of each touch, kept so that a swipe can be judged when the touch
    /// lifts.
    /// </summary>
    private Vector2 touch0_delta = new Vector2(), touch1_delta = new Vector2();

    internal Vector3 touchDir = new Vector3();
	internal bool oneTouchDown = false;
	
	/// <summary>
	/// body must be found before Reset runs, because Reset writes its velocity and rotation.
	/// </summary>
	void Start()
	{
		body = GetComponentInChildren<Rigidbody>();
		Reset();
		//NOTE: this component is what is responsible for playing rolling and landing noises
		rockSound = GetComponent<RockSound>();
		powerup = GetComponent<PowerupHolder>();
        //NOTE: the spline code needs a correct starting transform, namely for updatating itself when you fall off
        RespawnPointManager.startPoint = transform.position;
       tiltRange = PlayerPrefs.GetFloat("Tilt Range", tiltRange);
	}

	/// <summary>
	/// The static HUD events are subscribed here and removed in OnDisable. Bonuses come from
	/// inventory upgrade levels, and the spawn time is recorded.
	/// </summary>
	void OnEnable()
	{
		GUIHudScreen.QuickRecoveryClicked += QuickRecover;
		GUIHudScreen.SecondChanceClicked += SecondChance;
		GUIHudScreen.JailKeyClicked += JailKey;
		GUIHudScreen.PrismGlassesClicked += PrismGlasses;
		if (InventoryManager.instance.GetUpgradableItemLevel(IRON_SKIN_ID) > 0)
		{
			GeneratedPlugin.DebugLog("Iron Skin");
			ironSkin = true;
		}
		if (InventoryManager.instance.GetUpgradableItemLevel(MAGNET_BOOST_ID) > 0)
		{
			GeneratedPlugin.DebugLog("Magnet Boost");
			magnetBoost = true;
		}
		if (InventoryManager.instance.GetUpgradableItemLevel(SCORE_MULTIPLIER_ID) > 0)
		{
			GeneratedPlugin.DebugLog("Score Multiplier");
			scoreMultiplierBonus = 1.1f;
		}
		if (InventoryManager.instance.GetUpgradableItemLevel(SLOW_CLOCK_ID) > 0)
		{
			GeneratedPlugin.DebugLog("Slow Clock");
			slowClock = true;
		}
		spawnTime = Time.time;
	}

	/// <summary>
	/// Unsubscribing stops the static events from calling into a disabled rock.
	/// </summary>
	void OnDisable()
	{
		GUIHudScreen.QuickRecoveryClicked -= QuickRecover;
		GUIHudScreen.SecondChanceClicked -= SecondChance;
		GUIHudScreen.JailKeyClicked -= JailKey;
		GUIHudScreen.PrismGlassesClicked -= PrismGlasses;
	}

	/// <summary>
	/// Stops the body, lets it spin up to 35 rad/s, turns it to face +X, empties the ground list
	/// and sets the two item multipliers back to 1.
	/// </summary>
	void Reset()
	{
		body.velocity = Vector3.zero;
		//NOTE: the maximum angle velocity is what causes rolling for balls...
		body.maxAngularVelocity = 35;
		Vector3 initTangent = Vector3.right;
		facing = Quaternion.FromToRotation(Vector3.forward, initTangent);
		body.rotation = facing;
		groundContactObjects.Clear();
		jailKeyBonus = 1;
		prismGlassesBonus = 1;
	}

	/// <summary>
	/// The order below matters: quick recovery or forward drive first, then jump, steering, extra
	/// gravity, ground upkeep, the three bonks, and finally the clearing of one-step inputs.
	/// </summary>
	void FixedUpdate()
	{
		tangent = Vector3.right;
		// Cross(+X, +Y) is +Z, so "up" here is the sideways axis that steering and damping act
		// along.
		Vector3 up = Vector3.Cross(tangent, Vector3.up).normalized;
		// A quick recovery replaces the velocity and returns at once, which skips all other forces
		// and the input clearing for this step.
		if (quickRecover)
		{
			body.velocity = recoverBoost;
			quickRecover = false;
			return;
		}
		else if (continuousAccel)
		{
			float accel = forwardAccel;
			if ((powerup != null) && (powerup.activePowerup == Powerup.SpeedBoost))
			{
				accel += powerupAccel;
			}
			//NOTE: I limit the hill you can go up to make level design easier
			if (groundContact && groundContactNormal.x > 0f)
			{
				// Cross(-Z, n) for a normal n = (s, c, 0) gives (c, -s, 0), the surface direction
				// heading down toward +X; on flat ground, n = (0,1,0) gives exactly +X.
				body.AddForce(Vector3.Cross(-Vector3.forward, groundContactNormal) * accel, ForceMode.Acceleration);
			}
			else
			{
				body.AddForce(tangent * accel, ForceMode.Acceleration);
			}
		}
		else if (autoAccel)
		{
			body.AddForce(tangent * forwardAccel, ForceMode.Acceleration);
		}
		else
		{
			bool stepKicked = false;
			if (stepPressed)
			{
				stepKicked = true;
				if (halfStep)
				{
					// A half step schedules a second kick half the interval since the previous
					// step, capped at 0.5 s. For example, steps 0.6 s apart give a second kick 0.3
					// s later.
					nextStepTime = lastStepTime / 2;
					if (nextStepTime > (0.5f))
					{
						nextStepTime = (0.5f);
					}
				}
				lastStepTime = 0;
			}
			else if (nextStepTime > 0)
			{
				// The follow-up kick fires on the step where the countdown first drops below zero.
				// The countdown then stays negative, so no more kicks fire until the next press.
				nextStepTime -= Time.fixedDeltaTime;
				if (nextStepTime < 0)
				{
					stepKicked = true;
				}
			}
			if (stepKicked)
			{
				if (groundContact && (groundContactNormal.x > 0f))
				{
					//NOTE: I limit the hill you can go up to make level design easier
					if ((powerup != null) && (powerup.activePowerup == Powerup.SpeedBoost))
					{
						body.AddForce(Vector3.Cross(-Vector3.forward, groundContactNormal) * powerupStepKick, ForceMode.Acceleration);
						body.AddTorque(-up * powerupStepKickTorque, ForceMode.Acceleration);
					}
					else
					{
						body.AddForce(Vector3.Cross(-Vector3.forward, groundContactNormal) * stepKick, ForceMode.Acceleration);
						body.AddTorque(-up * stepKickTorque, ForceMode.Acceleration);
					}
				}
				else
				{
					if ((powerup != null) && (powerup.activePowerup == Powerup.SpeedBoost))
					{
						body.AddForce(tangent * powerupStepKick, ForceMode.Acceleration);
						body.AddTorque(-up * powerupStepKickTorque, ForceMode.Acceleration);
					}
					else
					{
						body.AddForce(tangent * stepKick, ForceMode.Acceleration);
						body.AddTorque(-up * stepKickTorque, ForceMode.Acceleration);
					}
				}
			}

			// Banking: above bankSpeed the excess becomes banked. For example, at 460 against
			// about 454, 6 is removed as an instant velocity change and added to bankedSpeed.
			// Below bankSpeed, the smaller of the shortfall and the bank is given back.
			float spd = speed;
			float diff = 0;
			float bankSpeed = bankSpeedAt / 2.2f;
			if ((powerup != null) && (powerup.activePowerup == Powerup.SpeedBoost))
			{
				bankSpeed = powerupBankSpeedAt / 2.2f;
			}
			float maxBank = maxBankedSpeed / 2.2f;
			if (spd < bankSpeed)
			{
				if (bankedSpeed > 0)
				{
					float amount = bankSpeed-spd;
					if (amount > bankedSpeed)
					{
						amount = bankedSpeed;
					}
					diff = -amount;
				}
			}
			else if (speed > bankSpeed)
			{
				diff = spd-bankSpeed;
			}
			if (diff != 0)
			{
				body.AddForce(tangent * -diff, ForceMode.VelocityChange);
				bankedSpeed += diff;
				if (bankedSpeed > maxBank)
				{
					bankedSpeed = maxBank;
				}
			}

			
			// Speed-dependent drag always acts against +X, whatever the sign of speed.
			float addDrag = dragAtSpeed.Evaluate(speed * 2.2f);
			body.AddForce(tangent * -addDrag, ForceMode.Acceleration);
			lastStepTime += Time.fixedDeltaTime;
		}
		if (debugSpeedBoost)
		{
			body.AddForce(tangent, ForceMode.VelocityChange);
		}

		// A jump needs ground contact and no jump since the last landing; OnCollisionEnter clears
		// jumped when the rock lands.
		if (jumpPressed)
		{
			if (groundContact && !jumped)
			{
				if ((powerup != null) && (powerup.activePowerup == Powerup.HighJump))
				{
					body.AddForce(Vector3.up * jumpForce * powerUpJumpMultiplier, ForceMode.VelocityChange);
				}
				else
				{
					body.AddForce(Vector3.up * jumpForce, ForceMode.VelocityChange);
				}
				jumped = true;
				canBounce = true;
			}
		}
		// Sideways velocity along +Z.
		float velZ = Vector3.Dot(body.velocity, up);
		if (left)
		{
			// Left pushes along +Z and spins the rock about X; right does the mirror. Both are
			// scaled by tiltValue from the input code.
			leftRightForce = up * leftRightAccel * tiltValue;

			body.AddForce(leftRightForce, ForceMode.Acceleration);
			body.AddTorque(leftRightTorque, 0, 0, ForceMode.Acceleration);
		}
		else if (right)
		{
			leftRightForce = -up * leftRightAccel * tiltValue;
			body.AddTorque(-leftRightTorque, 0, 0, ForceMode.Acceleration);
			body.AddForce(leftRightForce, ForceMode.Acceleration);
		}
		else if (groundContact)
		{
			//NOTE: dampen rocking
			float dampThreshold = 2;
			// Sideways drift below 2 units per second gets no force. Faster drift gets a full
			// leftRightAccel push against its direction.
			if (Mathf.Abs(velZ) < dampThreshold)
			{
				velZ = 0;
			}
			else
			{
				velZ = leftRightAccel * Mathf.Sign(velZ);
			}
			body.AddForce(-up * velZ, ForceMode.Acceleration);
		}
		
		body.AddForce(0, -extraGravity, 0, ForceMode.Acceleration);
		
		// The speed effect is shown while forward plus banked speed exceeds speedEffectSpeed /
		// 2.2, about 18.2 at the default.
		if (actualSpeed > speedEffectSpeed / 2.2f)
		{
			speedEffect.gameObject.active = true;
		}
		else
		{
			speedEffect.gameObject.active = false;
		}

		// Stepping i back after RemoveAt keeps the next element from being skipped.
		for (int i = 0; i < groundContactObjects.Count; i++)
		{
			if ((groundContactObjects[i] == null) || (!groundContactObjects[i].active))
			{
				groundContactObjects.RemoveAt(i);
				i--;
			}
		}

		// While airborne, the nearest hit within 10 units below refreshes groundHeight and the
		// ground normal. A drop from exactly one ground object last step to none now plays the
		// bounce sound.
		if (groundContactObjects.Count == 0)
		{
			groundHeight = 10;
			RaycastHit[] results = Physics.RaycastAll(transform.position, -Vector3.up, 10);
			if (results.Length > 0)
			{
				for (int i = 0; i < results.Length; i++)
				{
					if (results[i].collider.GetComponent<CollisionDetect>())
					{
						continue;
					}
					if (results[i].distance < groundHeight)
					{
						groundHeight = results[i].distance;
						groundContactNormal = results[i].normal;
					}
				}
			}
			if (lastGroundContactObjects == 1)
			{
				PlayBounceSound();
			}
		}
		// When one of these methods does not fire, it sets bonked to false. So after this
		// sequence, bonked is true only if Bonk itself fired.
		WaveBonk();
		EnemyBonk();
		Bonk();
		
		lastGroundContactObjects = groundContactObjects.Count;
		
		bounceTimer += Time.fixedDeltaTime;
		// Read by the bonk detection and the bumper call in OnCollisionEnter, which run before the
		// next FixedUpdate.
		lastVelocity = body.velocity;
		//NOTE: sometimes state updates miss an input by one frame, so provide an extra frame before ending it
		FixedClearInput();
	}

	/// <summary>
	/// Input is read first, so the state handling below can clear whatever this frame produced.
	/// </summary>
	void Update()
    {
		GetInput();
		if (invincible)
		{
			invincibleTimer += Time.deltaTime;
			// Invincibility ends after 15 s, or once the rock is 10 units past its bonk spot in x,
			// or within 5 units of its death x. deathPosition starts at float.MaxValue, so that
			// last check stays false until a fall.
			if (invincibleTimer >= invincibleEndTime || body.position.x >= bonkedPosition.x + 10 || body.position.x >= deathPosition.x - 5)
			{
				invincible = false;
				GUIHudScreen.instance[controlIndex].DeactivateQuickRecoveryButton();
				invincibleTimer = 0;
			}
		}
		if (stunned)
		{
			stunnedTimer += Time.deltaTime;
			if (stunnedTimer >= stunEndTime)
			{
				// The end of a stun grants invincibility; while stunned, each frame's jump, step
				// and drive inputs are dropped.
				stunned = false;
				stunnedTimer = 0;
				stunEndTime = 0;
				invincible = true;
			}
			jump = false;
			jumpPressed = false;
			stepPressed = false;
			continuousAccel = false;
		}
		if (bumped)
		{
			bumpedTimer += Time.deltaTime;
			if (bumpedTimer >= bumpEndTime)
			{
				// Clearing lastBumper lets the same bumper hit the rock again once the bump time
				// is over.
				bumped = false;
				bumpedTimer = 0;
				lastBumper = null;
			}
			ClearInput();
		}
		// Outside normal running play (falling, countdowns, tutorial or level complete), input is
		// dropped and the fall and completion handlers run.
		if (fallingToDeath
		    || GameData.instance.curLevelData.state == LevelState.Complete || GameData.instance.curLevelData.state == LevelState.PreCountdown 
            || GameData.instance.curLevelData.state == LevelState.Tutorial || GameData.instance.curLevelData.state == LevelState.Countdown)
		{
			ClearInput();
			FallingToDeath();
		    Completed();
		    if (GUIHudScreen.instance[controlIndex] != null)
			{
				GUIHudScreen.instance[controlIndex].DeactivateQuickRecoveryButton();
			}
		}
		//NOTE: track how many frames player holds the step control vs. releases it to see if he's using a
		// sensible pattern or not
		if (stepPressed)
		{
			// On a press edge, the length of the release that just ended is recorded. Zero lengths
			// are skipped, and the oldest entry is dropped once there are more than 10.
			if (!stepInput)
			{
				if (stepTimer != 0)
				{
					unsteps.Add(stepTimer);
				}
				if (unsteps.Count > 10)
				{
					unsteps.RemoveAt(0);
				}
				stepTimer = 0;
				stepInput = true;
			}
			else
			{
				stepTimer += Time.deltaTime;
			}
		}
		else
		{
			if (stepInput)
			{
				if (stepTimer != 0)
				{
					steps.Add(stepTimer);
				}
				if (steps.Count > 10)
				{
					steps.RemoveAt(0);
				}
				stepTimer = 0;
				stepInput = false;
			}
			else
			{
				stepTimer += Time.deltaTime;
			}
		}
		//NOTE: keep the latest 10!
		Blaster();
		// The min and max keep their start values only when a list is empty, so a range is
		// appended only for non-empty lists.
		if (debugStepText)
		{
			string stepValues = "steps:";
			float minValue = float.MaxValue;
			float maxValue = float.MinValue;
			foreach (float s in steps)
			{
				stepValues += " " + s.ToString("N2");
				minValue = Mathf.Min(minValue, s);
				maxValue = Mathf.Max(maxValue, s);
			}
			
			if (minValue < float.MaxValue)
			{
				stepValues += "(" + minValue.ToString("N2") + "-" + maxValue.ToString("N2") + ")";
			}
			
			minValue = float.MaxValue;
			maxValue = float.MinValue;
			string unstepValues = "nonsteps:";
			foreach (float s in unsteps)
			{
				unstepValues += " " + s.ToString("N2");
				minValue = Mathf.Min(minValue, s);
				maxValue = Mathf.Max(maxValue, s);
			}

			if (minValue < float.MaxValue)
			{
				unstepValues += "(" + minValue.ToString("N2") + "-" + maxValue.ToString("N2") + ")";
			}
		}
    }

	/// <summary>
	/// Records where and when the fall began; FallingToDeath times the respawn from this point, and
	/// Update ends invincibility near it.
	/// </summary>
	public void FallToDeath()
	{
		GUIHudScreen.instance[controlIndex].DeactivateQuickRecoveryButton();
		fallingToDeath = true;
		deathPosition = body.position;
		fallToDeathTime = Time.time;

		if ((SoundManager.instance != null)
			&& (rockSound != null)
			&& (rockSound.fallingSound != null))
		{
			// SoundManager plays from its shared data fields, so all of them must be set before
			// PlayOneShot is called.
			SoundManager.data.clip = rockSound.fallingSound;
			SoundManager.data.pos = gameObject.transform.position;
			SoundManager.data.volume = 1.0f;
			SoundManager.data.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
			SoundManager.data.master = gameObject.transform;
			SoundManager.data.minDistance = 15.0f;
			SoundManager.data.maxDistance = 150.0f;
			SoundManager.PlayOneShot();
		}
	}

	/// <summary>
	/// Runs once per frame from Update, so x and z speed fall by 5% each frame. For example, 20
	/// becomes 19, then 18.05.
	/// </summary>
	private void Completed()
	{
		if (GameData.instance.curLevelData.state == LevelState.Complete)
		{
		    if (!fallingToDeath) body.velocity = new Vector3(body.velocity.x * 0.95f, body.velocity.y, body.velocity.z * 0.95f);
		    DeactivatePowerup();
		}
	}

	/// <summary>
	/// Two phases. After fallToDeathFallTime (2.2 s by default), the body stops and moves to a
	/// respawn point chosen from the last ground position, then is held kinematic. After a further
	/// 0.5 s, it is released falling at 5 units per second.
	/// </summary>
	private void FallingToDeath()
	{
		if (fallingToDeath && GameData.instance.curLevelData.state != LevelState.Complete)
		{
			GUIHudScreen.instance[controlIndex].DeactivateQuickRecoveryButton();
			
			if (fallToDeathTime + fallToDeathFallTime < Time.time)
			{
				// The isKinematic check makes the respawn move happen only on the first frame of
				// the pause.
				if (!body.isKinematic)
				{
					body.velocity = Vector3.zero;
					body.angularVelocity = Vector3.zero;
					body.position = RespawnPointManager.GetBestRespawnPoint(lastGroundContactPoint);
					transform.position = body.position;
					groundContactObjects.Clear();
                }
                body.isKinematic = true;
            }
			if (fallToDeathTime + fallToDeathFallTime + fallToDeathRespawnPause < Time.time)
			{
				body.isKinematic = false;
				fallingToDeath = false;
				body.velocity = new Vector3(0, -5, 0);
				GUIHudScreen.instance[controlIndex].ActivateQuickRecoveryButton();
            }
		}
	}

	/// <summary>
	/// The four HUD handlers only set flags or multipliers; the quick recovery takes effect in the
	/// next FixedUpdate.
	/// </summary>
	private void QuickRecover()
	{
		GeneratedPlugin.DebugLog("Quick Recover");
		quickRecover = true;
	}

	private void SecondChance()
	{
		GeneratedPlugin.DebugLog("Second Chance");
		secondChance = true;
	}

	private void JailKey()
	{
		GeneratedPlugin.DebugLog("Jail Key");
		jailKeyBonus = 2;
	}

	private void PrismGlasses()
	{
		GeneratedPlugin.DebugLog("Prism Glasses");
		prismGlassesBonus = 2;
	}

	public void SetPosition(Vector3 pos)
	{
		body.position = pos;
	}

	public void SetVelocity(Vector3 vel)
	{
		body.velocity = vel;
	}

	/// <summary>
	/// The pitch and volume band depends on the rock's distance from the world origin, with nearer
	/// meaning higher and quieter. For example, a distance of 12 gives pitch 0.9–1.05 and volume
	/// 0.8–1.
	/// </summary>
	private void PlayBounceSound()
	{
		float pitch = 1f;
		float volume = 1f;
		AudioClip clip = rockSound.landingSound[UnityEngine.Random.Range(0, rockSound.landingSound.Length)];
        if (gameObject.transform.position.magnitude <= 5) { pitch = UnityEngine.Random.Range(1.3f, 1.5f); volume = UnityEngine.Random.Range(0.4f, 0.6f); }
        else if (gameObject.transform.position.magnitude <= 10) { pitch = UnityEngine.Random.Range(1.1f, 1.25f); volume = UnityEngine.Random.Range(0.6f, 0.8f); }
        else if (gameObject.transform.position.magnitude <= 15) { pitch = UnityEngine.Random.Range(0.9f, 1.05f); volume = UnityEngine.Random.Range(0.8f, 1f); }
        else if (gameObject.transform.position.magnitude <= 20) { pitch = UnityEngine.Random.Range(0.75f, 0.9f); volume = 1f; }
        else { pitch = UnityEngine.Random.Range(0.6f, 0.75f); volume = 1f; }

        // lastCollisionTime holds the gap between the two previous calls. Volume is forced to full
        // when the current gap is at most 0.5 s longer than that, or shorter, but not exactly
        // equal.
        if (bounceTimer - lastCollisionTime <= collisionTimeThreshold && bounceTimer - lastCollisionTime != 0) { volume = 1f; }
        
        // A sound plays only if at least 0.4 s of physics time has passed since the previous call,
        // but the timers restart on every call.
        if (bounceTimer >= bounceSoundThreshold)
        {
			SoundManager.data.clip = clip;
			SoundManager.data.pos = gameObject.transform.position;
			SoundManager.data.volume = volume;
			SoundManager.data.pitch = pitch;
			SoundManager.PlayOneShot();
		}
        lastCollisionTime = bounceTimer;
        bounceTimer = 0f;

        canBounce = false;
    }

    /// <summary>
    /// Bumpers, waves and lasers are checked first and return early, so they get no impact effects,
    /// sounds or kicks. Other hits may register ground, spawn effects, play sounds, damage or kick
    /// bodies, and flag a bonk.
    /// </summary>
    void OnCollisionEnter(Collision coll)
    {
	    Bumper bumper = coll.gameObject.GetComponent<Bumper>();
	    // The same bumper cannot bump the rock twice in a row until Update clears lastBumper.
	    if (bumper != null && bumper.gameObject != lastBumper)
	    {
		    bonked = true;
		    bumped = true;
		    lastBumper = bumper.gameObject;
		    body.velocity = bumper.Bump(coll.contacts[0], lastVelocity, this);
			DoJoggle();
			return;
	    }
		else if ((coll.transform.parent != null) && 
			(coll.transform.parent.parent != null) && 
			coll.transform.parent.parent.name.ToLower().Contains("wave"))
		{
			waveBonk = true;
			return;
		}
	    else if (coll.gameObject.name.ToLower().Contains("laser"))
	    {
		    enemyBonk = true;
		    return;
	    }
	    else
	    {
		    foreach (ContactPoint cp in coll.contacts)
		    {
			    // Only the first contact steep enough to count as ground is used. A landing onto
			    // an empty list clears jumped, and it joggles only if the rock has been off the
			    // ground for more than 1 s.
			    if (cp.normal.y > Mathf.Cos(Mathf.Deg2Rad * groundContactAngle))
			    {

					GameObject go = coll.gameObject;
					if (groundContactObjects.Count == 0)
					{
						if (lastGroundContactTime + 1 < Time.time)
						{
							DoJoggle();
						}
						jumped = false;
					}
					groundContactNormal = cp.normal;
			        groundContactNormal = cp.normal;

			        // Objects named GlobePost_Ring still set the ground normal but are not added
			        // to the list.
			        if (!groundContactObjects.Contains(go) && go.name != "GlobePost_Ring")
			        {
			            groundContactObjects.Add(go);
			        }
			        break;
			    }
		    }
	    }

        // The tier is the number of thresholds exceeded, minus one. For example, bumpForces
        // {5,10,20} with an average force of 12 selects bumpEffects[1]; a force of 5 or less
        // selects none.
        float forceMag = coll.impactForceSum.magnitude / coll.contacts.Length;
        int effectIndex = 0;
        while (effectIndex < bumpForces.Length && forceMag > bumpForces[effectIndex])
        {
            effectIndex++;
        }
        effectIndex--;
        if (effectIndex >= 0)
        {
			ContactPoint contact;
            for (int i = 0; i < coll.contacts.Length; i++)
            {
				contact = coll.contacts[i];
				Pool.Instantiate(bumpEffects[effectIndex], contact.point,
					Quaternion.FromToRotation(Vector3.up, contact.normal));
            }
        }
        // A landing sound needs a collider without a rigidbody, at least one landing clip, and a
        // total impact above 4.
        if (canBounce || groundContact)
        {
	        if (coll.rigidbody == null && rockSound.landingSound != null && rockSound.landingSound.Length > 0)
	        {
		        if (coll.impactForceSum.magnitude > 4f)
		        {
			        PlayBounceSound();
		        }
	        }
        }

        // While invincible, anything with CollisionDetect takes int.MaxValue damage.
        if (invincible)
        {
	        CollisionDetect cd = coll.gameObject.GetComponent<CollisionDetect>();
	        if (cd != null)
	        {
				cd.TakeHit(int.MaxValue, gameObject);
	        }
        }

		// A dynamic body with CollisionDetect that has not yet hit the player is kicked at the
		// averaged contact point, raised to its centre height. For example, actualSpeed 20 gives
		// 20 + 10 = 30, and 6 gives 6 + 5 = 11, plus kickForce and up to 1 of random speed on each
		// axis.
		if ((coll.rigidbody != null) && (!coll.rigidbody.isKinematic))
        {
            bonkObj = coll.gameObject;
	        CollisionDetect cd = bonkObj.GetComponent<CollisionDetect>();
	        if (cd != null)
	        {
		        if (!cd.hitPlayer)
		        {
			        Vector3 avg = Vector3.zero;
			        for (int i = 0; i < coll.contacts.Length; i++)
			        {
				        avg += coll.contacts[i].point;
			        }
			        avg /= coll.contacts.Length;
			        avg.y = coll.rigidbody.position.y;

			        float resultVel = actualSpeed + Mathf.Max(5, actualSpeed * 0.5f);
			        Vector3 kickVel = tangent * resultVel + kickForce + new Vector3(UnityEngine.Random.Range(0f,1f), UnityEngine.Random.Range(0f,1f), UnityEngine.Random.Range(0f,1f));
			        coll.rigidbody.velocity = new Vector3(0, 0, 0);
			        coll.rigidbody.AddForceAtPosition(kickVel, avg, ForceMode.VelocityChange);
			        coll.rigidbody.AddTorque(new Vector3(10, 10, 10));
			        DoJoggle();
		        }
	        }
        }
        //NOTE: code to detect a bonk...
		if (lastVelocity.x > 0)
		{
			if ((body.velocity.x < 0) && !bonked)
			{
				bonk = true;
			}
		}
    }

    /// <summary>
    /// Left and right are rebuilt on each call; jump and step flags are added to until
    /// FixedClearInput clears them.
    /// </summary>
    private void GetInput()
    {
		left = false;
		right = false;

		//NOTE: in the game?
		if (GameData.instance.curLevelData.state == LevelState.Running)
		{
		
			// D-pad jumps are edge-detected through oldLeftStick, so holding the pad sets
			// jumpPressed only once.
			jump = (InputEx.GetAxisRaw("DPad Vertical") != 0);
			if (jump)
			{
				GeneratedPlugin.DebugLog(InputEx.GetAxisRaw("DPad Vertical"));
				jumpPressed = jump && !oldLeftStick;
			}
			oldLeftStick = jump;
			jumpPressed |= InputEx.GetButtonDown("Button Y");
			jump |= InputEx.GetButton("Button Y");
				
			
		    // Tilt strength runs from 0 at the dead zone to 1 at dead zone + tiltRange, before
		    // Util.Curve shapes it. For example, y = 0.15 with a range of 0.1 gives 0.5.
		    if (Application.platform == RuntimePlatform.IPhonePlayer && controlType == ControlType.Tilt)
		    {
                deviceAccel = Input.acceleration;
                left = deviceAccel.y > dead_zone_size;
                right = deviceAccel.y < -dead_zone_size;

                float accelerationScale = Mathf.Abs(deviceAccel.y);
				tiltValue = Mathf.InverseLerp(dead_zone_size, (dead_zone_size + tiltRange), accelerationScale);
                tiltValue = Util.Curve(tiltValue, TimeCurve.Squared);
		    }
		    else if (controlType == ControlType.OneTouch)
            {
	            // Exactly one touch must be down. Its horizontal screen distance from the rock
	            // steers toward that side from 25 pixels, with strength running from 0 at 25 to 1
	            // at 125. For example, 75 pixels gives 0.5 before shaping.
	            oneTouchDown = false;
	            if (InputEx.GetTouchPressed(0) && !InputEx.GetTouchPressed(1))
	            {
		            oneTouchDown = true;
		            Vector2 touchPos = InputEx.GetTouchPos(0);
		            Vector3 playerPos = Camera.mainCamera.WorldToScreenPoint(transform.position);
					Vector3 touchVector = new Vector3(touchPos.x, touchPos.y, Camera.mainCamera.nearClipPlane) - playerPos;
		            float touchMagnitude = Mathf.Abs(touchVector.x);
		            if (touchMagnitude >= 25)
		            {
						if (touchVector.x < 0)
						{
							left = true;
						}
						else
						{
							right = true;
						}
						tiltValue = Mathf.InverseLerp(25, 125, touchMagnitude);
						tiltValue = Util.Curve(tiltValue, TimeCurve.Squared);
	            	}
					screenTouchPos = touchPos;
					// The touch is projected to a depth of the near plane plus the camera-to-rock
					// x distance; the second-touch branch uses a quarter of that distance.
					float distance = Mathf.Abs(Camera.mainCamera.transform.position.x - transform.position.x);
					worldtouchPos = Camera.mainCamera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, Camera.mainCamera.nearClipPlane + distance));
					touchDir = worldtouchPos - transform.position;
					touchDir.Normalize();
	            }
	            else if (InputEx.GetTouchPressed(1) && !InputEx.GetTouchPressed(0))
	            {
		            oneTouchDown = true;
		            Vector2 touchPos = InputEx.GetTouchPos(1);
		            Vector3 playerPos = Camera.mainCamera.WorldToScreenPoint(transform.position);
		            Vector3 touchVector = new Vector3(touchPos.x, touchPos.y, Camera.mainCamera.nearClipPlane) - playerPos;
	            	float touchMagnitude = Mathf.Abs(touchVector.x);
					if (touchMagnitude >= 25)
					{
						if (touchVector.x < 0)
						{
							left = true;
						}
						else
						{
							right = true;
						}
						tiltValue = Mathf.InverseLerp(25, 125, touchMagnitude);
						tiltValue = Util.Curve(tiltValue, TimeCurve.Squared);
	            	}
					screenTouchPos = touchPos;
					float distance = Mathf.Abs(Camera.mainCamera.transform.position.x - transform.position.x);
					worldtouchPos = Camera.mainCamera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, Camera.mainCamera.nearClipPlane + (distance/4)));
					touchDir = worldtouchPos - transform.position;
					touchDir.Normalize();
	            }

				// When a touch lifts, a last recorded upward movement of 10 pixels or more on
				// either touch counts as a swipe jump, and both deltas reset.
				if (InputEx.GetTouchUp(0))
				{
					if (touch0_delta.y >= 10 || touch1_delta.y >= 10)
					{
						jump = jumpPressed = true;
						touch0_delta = Vector2.zero;
						touch1_delta = Vector2.zero;
					}
				}
				else if (InputEx.GetTouchPressed(0))
				{
					touch0_delta = InputEx.GetTouchDeltaPos(0);
				}
				if (InputEx.GetTouchUp(1))
				{
					if (touch0_delta.y >= 10 || touch1_delta.y >= 10)
					{
						jump = jumpPressed = true;
						touch0_delta = Vector2.zero;
						touch1_delta = Vector2.zero;
					}
				}
				else if (InputEx.GetTouchPressed(1))
				{
					touch1_delta = InputEx.GetTouchDeltaPos(1);
				}
            }
            else
            {
                left = InputEx.GetButton("L Shoulder");
			    right = InputEx.GetButton("R Shoulder");
            }

			// Every mode except tilt sets continuous drive, which is copied into continuousAccel
			// at the end of running input.
			if (controlType != ControlType.Tilt)
			{
				continuousAccelPressed = true;
			}

			// The controller axis steers beyond ±0.25, with strength (|axis| − 0.25) × 2, reaching
			// 1 at 0.75. The A and D keys steer but leave tiltValue as last set.
			float tilt = GreenThrottle.GetAxis(0, 0, controlIndex);
			left |= InputEx.GetKey(KeyCode.A);
			if (tilt > SplineRock.MAX_TILT)
			{
				tiltValue = Mathf.Clamp((tilt - SplineRock.MAX_TILT) * 2, 0, 1);
				left = true;
			}
			right |= InputEx.GetKey(KeyCode.D);
			if (tilt < -SplineRock.MAX_TILT)
			{
				tiltValue = Mathf.Clamp((-tilt - SplineRock.MAX_TILT) * 2, 0, 1);
				right = true;
			}

			// Steering both ways at once is turned into a jump, with no steering.
			if (left && right)
			{
				jumpPressed = jump = true;
				left = right = false;
			}

			jump |= InputEx.GetKey(KeyCode.W);
			jump |= GreenThrottle.GetKey(0, controlIndex);
			jumpPressed |= InputEx.GetKeyDown(KeyCode.W);
			jumpPressed |= GreenThrottle.GetKeyPressed(0, controlIndex);
			stepPressed |= InputEx.GetButtonDown("Fire3");
			continuousAccel = continuousAccelPressed;
			if (InputEx.GetKey(KeyCode.Mouse3))
			{
				debugSpeedBoost = true;
			}
		}
		else
		{
			ClearInput();
		}
	}

	/// <summary>
	/// While the Blaster powerup is active, a shot fires every blasterRate seconds, ahead of and
	/// above the rock. The side offset alternates between +0.56 and −0.56 in z, and each shot is
	/// added to the powerup's bullet list.
	/// </summary>
	private void Blaster()
	{
		if ((powerup != null) && (powerup.activePowerup == Powerup.Blaster))
		{
			blasterTimer += Time.deltaTime;
			if (blasterTimer >= blasterRate)
			{
				Vector3 pos = transform.position;
				pos.x += 0.95f;
				pos.y += 1.4f;
				if (blasterRight)
				{
					blasterRight = false;
					pos.z += 0.56f;
				}
				else
				{
					blasterRight = true;
					pos.z -= 0.56f;
				}

				powerup.bullets.Add(Pool.Instantiate(powerup.powerupEffectPrefabs[2], pos, new Quaternion()));
				blasterTimer = 0;
			}
		}
	}

	/// <summary>
	/// Calls into the holder only when a powerup is active.
	/// </summary>
	public void DeactivatePowerup()
	{
		if (powerup.activePowerup != Powerup.None)
		{
			powerup.DeactivatePowerup();
		}
	}

	/// <summary>
	/// Full clear used while stunned, bumped or outside running play; FixedClearInput drops only
	/// the one-step jump and step flags.
	/// </summary>
	private void ClearInput()
	{
		left = false;
		right = false;
		
		jump = false;
		jumpPressed = false;
		stepPressed = false;
		continuousAccel = false;
		oneTouchDown = false;
		touchDir = Vector3.zero;
		quickRecover = false;
	}
	private void FixedClearInput()
	{
		jump = false;
		jumpPressed = false;
		stepPressed = false;
	}
	
	/// <summary>
	/// Knocks the rock back at 20 plus half its last forward speed. For example, a last x of 30
	/// gives −35, with vertical speed cut to a tenth. It also stuns for enemyStunTime and shows the
	/// recovery button.
	/// </summary>
	private void EnemyBonk()
	{
		if (enemyBonk && !bonked)
		{
			DoJoggle();
			bankedSpeed = 0f;
			GeneratedPlugin.DebugLog("Enemy Bonk! Last Speed: " + lastVelocity.x);
			body.velocity = new Vector3((-bonkMinimum * 4) - Mathf.Abs(lastVelocity.x) * 0.5f, body.velocity.y / 10f, body.velocity.z);
			bonkTime = Time.time;
			stunned = true;
			stunEndTime = enemyStunTime;
			bonked = true;
			enemyBonk = false;

			GUIHudScreen.instance[controlIndex].ActivateQuickRecoveryButton();
			bonkedPosition = body.position;
		}
		else
		{
			bonked = false;
		}
	}

	/// <summary>
	/// Throws the rock back at −35 with an upward speed of 27 minus its height, so at height 5 it
	/// rises at 22.
	/// </summary>
	private void WaveBonk()
	{
		if (waveBonk && !bonked)
		{
			DoJoggle();
			bankedSpeed = 0f;
			GeneratedPlugin.DebugLog("Wave Bonk! Last Speed: " + lastVelocity.x);
			body.velocity = new Vector3(-35, 27 - body.position.y, body.velocity.z);
			bonkTime = Time.time;
			stunned = true;
			stunEndTime = enemyStunTime;
			bonked = true;
			waveBonk = false;

			GUIHudScreen.instance[controlIndex].ActivateQuickRecoveryButton();
			bonkedPosition = body.position;
		}
		else
		{
			bonked = false;
		}
	}

	/// <summary>
	/// Knocks the rock back at 5 plus 1.5 times its last forward speed. For example, a last x of 10
	/// gives −20, and the stun lasts bonkStunTime.
	/// </summary>
	private void Bonk()
	{
		if (bonk && !bonked)
		{
			DoJoggle();
			bankedSpeed = 0f;
			body.velocity = new Vector3(-bonkMinimum - Mathf.Abs(lastVelocity.x) * bonkAmplify, body.velocity.y, body.velocity.z);
			bonkTime = Time.time;
			stunned = true;
			stunEndTime = bonkStunTime;
			bonked = true;
			bonk = false;

			GUIHudScreen.instance[controlIndex].ActivateQuickRecoveryButton();
			bonkedPosition = body.position;
		}
		else
		{
			bonked = false;
		}
	}

	internal void DoJoggle()
	{
		//NOTE: this lets bonks from the same object not rejoggle
		if (Time.time - joggleTimer >= 0.5f)
		{
			joggle = 1;
			joggleTimer = Time.time;
		}
	}

	/// <summary>
	/// Leaving a ground object records the position used for respawning and starts the ground grace
	/// window.
	/// </summary>
	void OnCollisionExit(Collision coll)
	{
		int index = groundContactObjects.IndexOf(coll.gameObject);
		if (index >= 0)
		{
			groundContactObjects.RemoveAt(index);
			lastGroundContactPoint = transform.position;
			lastGroundContactTime = Time.time;
		}
	}

	/// <summary>
	/// Gives the same rotation that Reset applies to the body, turning forward onto +X.
	/// </summary>
	internal static Quaternion GetGroundRotation()
	{
		Vector3 tangent = Vector3.right;
		return Quaternion.FromToRotation(Vector3.forward, tangent);
	}

	internal Vector3 GetGroundForward()
	{
		return Vector3.right;
	}
}
