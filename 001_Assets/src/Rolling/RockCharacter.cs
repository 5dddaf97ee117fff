/*
 * Spawns a pooled character model under the ball and picks its animation each frame from the
 * sibling SplineRock's state. curAnim holds the current clip name and acts as the state: Update
 * crossfades to a new clip only when the conditions for the current state are met, and level
 * completion overrides everything with victory or fail clips. LateUpdate then snaps the model
 * beneath the ball and shows either the ball or the character, according to the drawBall flag that
 * Update computes.
 */
using UnityEngine;
using System.Collections.Generic;

public class RockCharacter : MonoBehaviour {
	public Transform characterPrefab;
	
	Transform spawnedCharacter;
	Vector3 characterOffset;
	Renderer[] characterRenderers;
	Renderer[] ballRenderers;
	internal bool drawBall;
	List<Renderer> ballRendererList = new List<Renderer>();
	internal string curAnim = "idle";
	AnimationState runAnim;
	AnimationState bonkAnim;
	
	bool firstTimeEver = true;
	SplineRock mySplineRock;
	
	void Start() {
		mySplineRock = GetComponent<SplineRock>();
		ballRenderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer r in ballRenderers) {
			// Renderers on objects named ControlEffect are left out, so LateUpdate never toggles
			// them.
			if (r.gameObject.name != "ControlEffect")
				ballRendererList.Add(r);
		}
		// Offsets the model down by the scaled collider radius: radius 0.5 and y scale 2 give -1.
		characterOffset = new Vector3(0,  - GetComponent<SphereCollider>().radius * transform.localScale.y, 0);
  		spawnedCharacter  = Pool.Instantiate(characterPrefab, transform.position + characterOffset, SplineRock.GetGroundRotation());
		characterRenderers = spawnedCharacter.GetComponentsInChildren<Renderer>();
		runAnim = spawnedCharacter.animation["run"];
		bonkAnim = spawnedCharacter.animation["impact_hard"];
		bonkAnim.speed = 2;
	}
	
	void DoAnim(string anim) {
		spawnedCharacter.animation.CrossFade(anim);
		curAnim = anim;
	}
	
	void DoAnim(string anim, float fade_time) {
		spawnedCharacter.animation.CrossFade(anim, fade_time);
		curAnim = anim;
	}
	
	bool AnimFinished() {
		// Finished means nothing is playing or the current clip has run through at least once
		// (normalized time 1 or more).
		return !spawnedCharacter.animation.isPlaying ||
			spawnedCharacter.animation[curAnim].normalizedTime >= 1;
	}

	void Update() {
	
		// Only the run state sets drawBall, so every other state shows the character model.
		drawBall = false;
		
		if (GameData.instance.curLevelData.state == LevelState.Complete) {
			if (GameData.instance.curLevelData.victory) {
				if (GUIMainScreen.isTwoPlayer) {
					
					if (mySplineRock.won) {
						// Any non-victory clip starts victory_start; once it finishes, the
						// two-player winner holds victory_loop and the other player victory_loop3.
						switch (curAnim) {
						default:
							DoAnim("victory_start", 0.1f);
							break;
						case "victory_start":
							if (AnimFinished())
								DoAnim("victory_loop");
							break;
						case "victory_loop2":
						case "victory_loop3":	
						case "victory_loop":
							break;
						}
					}
					else 
					{
						switch (curAnim) {
						default:
							DoAnim("victory_start", 0.1f);
							break;
						case "victory_start":
							if (AnimFinished())
								DoAnim("victory_loop3");
							break;
						case "victory_loop2":
						case "victory_loop3":	
						case "victory_loop":
							break;
						}
					}
				} else {
					switch (curAnim) {
					default:
						DoAnim("victory_start", 0.1f);
						break;
					case "victory_start":
						if (AnimFinished()) {
							// One star plays victory_loop3, two stars victory_loop2, and any other
							// count victory_loop.
							switch (GameData.instance.curStars)
							{
							case 1: 
								DoAnim("victory_loop3");
								break;
							case 2:
								DoAnim("victory_loop2");
								break;
							default: 
								DoAnim("victory_loop");
								break;
							}
						}
						break;
					case "victory_loop2":
					case "victory_loop3":	
					case "victory_loop":
						break;
					}
				}
			} else {
				if (curAnim != "fail")
					DoAnim("fail");
			}
			return;
		}
		
		// A hard bonk plays only within 0.1 s of bonkTime and when speed is below -15.
		if (curAnim != "impact_hard" && Time.time - mySplineRock.bonkTime < 0.1f &&
			mySplineRock.speed < -15)
		{
			DoAnim ("impact_hard", 0);
			return;
		}
		
		if (mySplineRock.fallingToDeath && !mySplineRock.rigidbody.isKinematic) {
			DoAnim ("fail");
		}
		
		switch (curAnim) {
		case "idle": 
		case "start":
		case "run":
		case "land":
			if (mySplineRock.jumped) {
				if (mySplineRock.velocity.z < -5) {
					DoAnim("jump_left", 0);
				} else if (mySplineRock.velocity.z > 5) {
					DoAnim ("jump_right", 0);
				} else {
					DoAnim("jump", 0);
				}
				return;
			} else if (!mySplineRock.groundContact && Time.time - mySplineRock.lastGroundContactTime > 0.5f &&
				Time.time - mySplineRock.spawnTime > 0.1f) {
				// Being off the ground for over 0.5 s, and more than 0.1 s after spawning, counts
				// as flying without a jump.
				DoAnim ("jump_fly", 0);
				return;
			}
			break;
		}
		

		// All three thresholds are scaled by 1 / 2.2 before comparison, so a runAnimTopSpeed of 22
		// becomes 10.
		float runAnimBallSpeed = mySplineRock.runAnimBallSpeed/2.2f;
		float runAnimTopSpeed = mySplineRock.runAnimTopSpeed/2.2f;
		float runAnimStopSpeed = mySplineRock.runAnimStopSpeed/2.2f;

		switch (curAnim) {
		case "idle": 
			if (mySplineRock.speed > runAnimStopSpeed) {
				if (firstTimeEver) {
					DoAnim ("intro");
					firstTimeEver = false;
				} else {
					DoAnim("start");
				}
			}
			break;
		case "fail":
			if (!mySplineRock.fallingToDeath || rigidbody.isKinematic) {
				DoAnim("start");
			}
			break;
		case "intro":	
		case "start":
			if (mySplineRock.speed <= runAnimStopSpeed) {
				DoAnim("idle");
			}
			if (AnimFinished()){
				DoAnim("run");
			}
			
			break;
		case "run": 
			if (mySplineRock.actualSpeed > runAnimBallSpeed)
			{
				drawBall = true;
			}
			
			if (mySplineRock.speed < runAnimTopSpeed) {
				// Playback slows in proportion to speed below the top threshold: speed 5 against
				// 10 plays at 0.5, and InverseLerp clamps negative speeds to 0.
				float t = Mathf.InverseLerp(0, 
					runAnimTopSpeed, 
					mySplineRock.speed);
				runAnim.speed = t;
			} else {
				runAnim.speed = 1;
			}
			if (mySplineRock.speed <= runAnimStopSpeed) {
				DoAnim("idle");
			}
			break;
		case "jump":
		case "jump_left":
		case "jump_right":
			if (AnimFinished())
			{
				DoAnim("jump_fly",0);
			}
			break;
		case "jump_fly":
			if(mySplineRock.groundContact)
			{
				DoAnim("land", 0.1f);
			}
			else if (mySplineRock.groundHeight < 3.5f)
			{
				// Within 3.5 units of the ground, when falling and with the contact normal's x
				// below 0.05, the landing preparation clip starts.
				if (mySplineRock.velocity.y < 0 && mySplineRock.groundContactNormal.x < 0.05f)
				{
					DoAnim ("land_prep", 0.1f);
				}
			}
			
			break;
		case "land_prep":
			if(mySplineRock.groundContact)
			{
				DoAnim("land", 0.1f);
			}
			break;
		case "land":
			// Landing above 10 / 1.1 (about 9.09) goes straight to run; slower landings restart
			// intro or start, or go idle once the clip ends.
			if (mySplineRock.actualSpeed > 10/1.1f)
			{
				DoAnim ("run");
			} 
			else if (mySplineRock.actualSpeed > runAnimStopSpeed)
			{
				if (firstTimeEver) {
					DoAnim ("intro");
					firstTimeEver = false;
				} else {
					DoAnim("start");
				}
			}
			else if (AnimFinished())
			{
				DoAnim("idle");
			}
			
			break;
		case "impact_hard":
			if (AnimFinished())
			{
				if (mySplineRock.groundContact)
				{
					DoAnim ("jump_fly", 0);
				} else {
					DoAnim("idle");
				}
			}
			break;
		}
		
	}
	
	void LateUpdate() {
		if (spawnedCharacter == null)
			return;
		// Runs after all Updates, so the model follows the ball's position for this frame before
		// rendering.
		spawnedCharacter.position = transform.position + characterOffset;
		
		foreach (Renderer r in ballRendererList)
			r.enabled = drawBall;
		for (int i = 0; i < characterRenderers.Length; i++)
			characterRenderers[i].enabled = !drawBall;

	}
}
