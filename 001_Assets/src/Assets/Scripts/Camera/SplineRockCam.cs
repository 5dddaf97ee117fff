using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("Third Person Camera/Spline Rock Cam")]

public class SplineRockCam : MonoBehaviour
{
	public float cameraHeightDistance = 1.25f;
	public float targetHeightFactor = 0.6f;
	public float heightInterpSpeed = 2f;
	public Vector3 rollingTargetOffset = new Vector3(0f,0.9f,0f);
	public Vector3 rollingBaseOffset = new Vector3(0f,0f,-5f);	
	private Vector3 currentBaseOffset;
	private Vector3 idealTargetOffset;
	private Vector3 idealBaseOffset;
	internal Transform target;
	private Vector3 lagTargetPos;
	private Vector3 targetPos;
	
	public bool useSpeedMods;
	public float minZ = 5f;
	public float maxZ = 45f;
	public float softBorderZ = 5f;
	public float softBorderPercent = 0.5f;

    internal  bool isTwoPlayerCam;
	
	public bool cameraLag;
	public float lagCatchupSpeed = 5f;
	
	public float slowFOV = 60f;
	public float fastFOV = 70f;
	public float slow = 7f;
	public float fast = 10f;
	private float fastPct;
	
	public bool useJoggle = true;
	public float joggleMag = 2f;
	public float joggleTime = 0.15f;
	public float joggleSpeedMultipler = 1f;
	public float joggleMinimum = 5f;
	private float joggleTimer;
	
	private float lastCameraHeightDistance;
	private float groundHeight;
	private float interpGroundHeight;
    public float downhillBonusAmount;
	
	private SplineRock mySplineRock;
	
	public bool debug;
	public bool bDebugLines;
	
	
	
	/// <summary>
	/// A lag speed of zero or less would never close the gap (or would widen it), so lag is turned
	/// off.
	/// </summary>
	private void Start() 
	{
		// Set our current lag status to whatever was checked in the editor.
		// This needs to be changed if you plan to allow players to toggle the lag catch-up
		if (lagCatchupSpeed <= 0) 
			cameraLag = false;	
	}
	
	public void FixedUpdate()
	{
		if (target != null && target.gameObject.active)
		{			
			targetPos = target.position;	// let's make a variable as we'll be sending this target around
			
			// when touching the ground, remember its height
			if (mySplineRock != null && mySplineRock.groundContact)
				groundHeight = targetPos.y;
					
			// are we using the joggle amount? It makes the camera shake a little to give a feeling of speed!
			if (useJoggle)
			{		
				// joggleTimer counts down from joggleTime, so lerpAmount forms a triangle pulse:
				// 0, up to 1 at half time, then back to 0. For example, with joggleTime 0.15 and
				// joggleTimer 0.1, lerpAmount is 2 - 0.1/0.075 ≈ 0.67.
				if (joggleTimer > 0)
				{
					// lerping stuff
					float timer = joggleTime/2f;
					float lerpAmount = (joggleTimer/timer);	
					
					if (joggleTimer > timer)
						lerpAmount = 2f - (joggleTimer/timer);
					
					// Compound assignment scales the whole sum, joggleMinimum included, by the
					// pulse. The offset is therefore zero at both ends of the pulse, whatever the
					// minimum.
					lerpAmount *= joggleMag * (Mathf.Abs(mySplineRock.velocity.x) + Mathf.Abs(mySplineRock.velocity.z)) * joggleSpeedMultipler + joggleMinimum;
								
					joggleTimer -= Time.fixedDeltaTime;
					// A paused game ends the pulse at once.
					if (joggleTimer <= 0 || Time.timeScale == 0)
						joggleTimer = 0;
					
					groundHeight = targetPos.y + lerpAmount;
				}
				else if (mySplineRock != null)
				{
					// The rock's joggle request is consumed here, so each request starts exactly
					// one pulse.
					if (mySplineRock.joggle != 0f)
					{
						mySplineRock.joggle = 0f;
						joggleTimer = joggleTime;
					}
				}
			}
		
            Vector3 groundDownhillBonusAmount = Vector3.zero;
            if (mySplineRock != null)
			{
				// Only a ground normal with positive x adds the bonus. The bonus eases toward that
				// x, or back to 0, at 3 per second.
				if (mySplineRock.groundContactNormal.x > 0)
				{
                    downhillBonusAmount = Mathf.Lerp(downhillBonusAmount, mySplineRock.groundContactNormal.x, 3*Time.fixedDeltaTime);
				}
				else
				{
                    downhillBonusAmount = Mathf.Lerp(downhillBonusAmount, 0, 3*Time.fixedDeltaTime);
				}
			}
			groundDownhillBonusAmount.y = downhillBonusAmount;
			
			
			// are we falling off of a cliff? IF so, let's set our camera to the ground height, because that's where we'll hit sooner ;P
			if (mySplineRock != null && mySplineRock.rigidbody != null && (interpGroundHeight > targetPos.y || mySplineRock.rigidbody.isKinematic))
			{
				interpGroundHeight = targetPos.y;
			}
			else
			{
				// now interpolate the camera positioning so that coming off of a cliff relatively smoothly	
				float iDiff = groundHeight - interpGroundHeight;
				interpGroundHeight += (iDiff * heightInterpSpeed * Time.fixedDeltaTime);
			}
			
			
			
			// are we clipping into the ground? That's bad. Let's stop it!
			if ((target.position.y - (interpGroundHeight + (target.position.y - interpGroundHeight) * targetHeightFactor)) < cameraHeightDistance)
			{
				targetPos.y = interpGroundHeight + (target.position.y - interpGroundHeight) * targetHeightFactor;
				lastCameraHeightDistance = target.position.y - (interpGroundHeight + (target.position.y - interpGroundHeight) * targetHeightFactor);
			}
			else
			{
				targetPos.y = target.position.y - lastCameraHeightDistance;
			}
			
			
			
			// With the defaults the clamp gives 5..45, and the soft border then halves any
			// overshoot into the 5-unit band. z 45 becomes 42.5 and z 5 becomes 7.5, so the pivot
			// stays within 7.5..42.5.
			targetPos.z = Mathf.Clamp (targetPos.z, minZ, maxZ);
	
			// are we using a soft border next to where the camera won't go beyond? Slows things down a bit so it's not so jarring
			if (targetPos.z > maxZ - softBorderZ)
			{
				float distOver = targetPos.z - (maxZ - softBorderZ);
				targetPos.z -= distOver * softBorderPercent;
			}
			
			if (targetPos.z < minZ + softBorderZ)
			{
				float distOver = targetPos.z - (minZ + softBorderZ);
				targetPos.z -= distOver * softBorderPercent;
			}
			
			
			
			// is camera lag turned on?
			if (cameraLag)
			{
				// Only z lags, as an exponential catch-up; x and y follow exactly.
				Vector3 dist = (targetPos - lagTargetPos) * lagCatchupSpeed * Time.fixedDeltaTime;
				lagTargetPos.z += dist.z;
				lagTargetPos.x = targetPos.x;
				lagTargetPos.y = targetPos.y;
			}
			else
			{
				lagTargetPos = targetPos;
			}
			
			
			
			// Now for the fun stuff. We want our camera to relatively stay in the same position to the player when rotating around the stage, so we need to add the change
			// in forward (rotation.x) and right (rotation.z) back onto it.
			// Think of it like tying a chicken to a rope. When you spin the chicken around, you walk with it.
			
			Quaternion sphereRotation = SplineRock.GetGroundRotation();
			
			Vector3 endLoc = (sphereRotation * rollingBaseOffset) + lagTargetPos + groundDownhillBonusAmount;
						
            // Position is left alone while falling to death on a non-kinematic body, but the
            // camera still turns to look at the target.
            if (mySplineRock != null && mySplineRock.fallingToDeath && !mySplineRock.rigidbody.isKinematic)
            {
                // A work-around to make sure we don't mess with these coordinates and
                // instead they get overridden later.
            }
            else
            {
                transform.position = endLoc;
            }
            transform.LookAt(lagTargetPos + (sphereRotation * rollingTargetOffset));			
		}
	}
	
	/// <summary>
	/// Resetting lagTargetPos keeps the camera from lagging in from its previous target. The
	/// spawner calls this through SendMessage.
	/// </summary>
	public void SetTarget(Transform t)
	{
		GeneratedPlugin.DebugLog("In SetTarget");
		target = t;
		targetPos = t.position;
		lagTargetPos = targetPos;
	}
	
	public void SetSplineRock(SplineRock sr)
	{
		mySplineRock = sr;
	}
}
