/*
 * Moves the object from its starting position toward starting position plus target in one of three
 * modes, and plays a looping clip while it moves. Start records the start point, uses this object
 * for sound unless another is set, and finds an optional child Trigger. Update waits for that
 * trigger and for startDelay before advancing timer: ping-pong eases its fraction through
 * Util.Curve and pauses at each end, loop snaps back after pausing at the end, and play-once stops
 * the sound when time runs out.
 */
using UnityEngine;

public class RampMover : MonoBehaviour {
	public enum AnimType { Loop, PingPong, PlayOnce }
	public Vector3 target;
	public float animTime = 1f;
	public AnimType animType = AnimType.PlayOnce;
	public float pingPongForwardDelay;
	public float pingPongBackDelay;
	public float loopDelay;
	public float startDelay;
	public TimeCurve animCurve;
	public AudioClip moveLoop;
	public GameObject objToPlaySound;
	public float pitch = 1f;
	public float minDistance = 20;
	public float maxDistance = 100;
	
	Vector3 startingPos;
	float timer;
	float delayTimer;
	float loopDelayTimer;
	float loopDelayTimer2;
	float percent;
	Trigger trigger;
	
	
	void Start () {
		startingPos = transform.position;
		if(objToPlaySound == null) {
			objToPlaySound = gameObject;
		}
		if(moveLoop != null && objToPlaySound.GetComponent(typeof(AudioSource)) == null) {
			objToPlaySound.AddComponent (typeof(AudioSource));
			objToPlaySound.audio.rolloffMode = AudioRolloffMode.Linear;
			objToPlaySound.audio.minDistance = minDistance;
			objToPlaySound.audio.maxDistance = maxDistance;
		}
		trigger = GetComponentInChildren<Trigger>();
	}
	
	void Update () {
		// With no child Trigger the mover runs at once; with one, nothing advances until it
		// reports triggered.
		if (trigger != null && trigger.triggered == false)
			return;
		
		delayTimer += Time.deltaTime;
		if (delayTimer < startDelay)
			return;
		
		timer += Time.deltaTime;
		if (animType == AnimType.PingPong) {
			if (timer > animTime * 2) {
				timer = 0;
				loopDelayTimer = 0;
				loopDelayTimer2 = 0;
			}
			if (timer < animTime) {
				loopDelayTimer += Time.deltaTime;
				// While the forward pause runs, timer is pinned at 0, so the outward move starts
				// only after pingPongForwardDelay has elapsed.
				if (loopDelayTimer < pingPongForwardDelay) {
					if (objToPlaySound.audio && objToPlaySound.audio.isPlaying)
						objToPlaySound.audio.Stop();
					timer = 0;
					return;
				}
				percent = timer / (animTime);
			} else {
				loopDelayTimer2 += Time.deltaTime;
				if (loopDelayTimer2 < pingPongBackDelay) {
					if (objToPlaySound.audio && objToPlaySound.audio.isPlaying)
						objToPlaySound.audio.Stop();
					// Pinning timer at animTime holds the object at the far end (percent 2 - 1 =
					// 1) until pingPongBackDelay has elapsed.
					timer = animTime;
					return;
				}
				// Mirrors the fraction for the return leg: with animTime 2 and timer 3, percent is
				// 2 - 1.5 = 0.5, so a full cycle lasts 2 * animTime.
				percent = 2 - (timer / (animTime));
			}
			percent = Util.Curve(percent, animCurve);
			transform.position = Vector3.Lerp(startingPos, startingPos + target, percent);
			if (objToPlaySound.audio != null && moveLoop != null && !objToPlaySound.audio.isPlaying) {
				objToPlaySound.audio.pitch = pitch;
				objToPlaySound.audio.clip = moveLoop;
				objToPlaySound.audio.loop = true;
				objToPlaySound.audio.Play();
			}
		} else if (animType == AnimType.Loop) {
			if (timer > animTime) {
				loopDelayTimer += Time.deltaTime;
				if (loopDelayTimer < loopDelay) {
					if (objToPlaySound.audio && objToPlaySound.audio.isPlaying)
						objToPlaySound.audio.Stop();
					// Holding timer at animTime keeps the object at the end point during
					// loopDelay; after that timer resets and the next frame lerps from the start
					// again.
					timer = animTime;
					return;
				}
				timer = 0;
				loopDelayTimer = 0;
			}
			if (animTime > 0) {
				percent = timer / (animTime);
				transform.position = Vector3.Lerp(startingPos, startingPos + target, percent);
				if (objToPlaySound.audio != null && moveLoop != null && !objToPlaySound.audio.isPlaying) {
					objToPlaySound.audio.clip = moveLoop;
					objToPlaySound.audio.pitch = pitch;
					objToPlaySound.audio.loop = true;
					objToPlaySound.audio.Play();
				}
			} else {
				Debug.LogError(animTime + " is not a valid anim time");
			}
		} else if (animType == AnimType.PlayOnce) {
			// The fraction is applied linearly here, without animCurve; after animTime no position
			// is written, so the object stays where the last frame put it.
			if (timer < animTime) {
				percent = timer / (animTime);
				transform.position = Vector3.Lerp(startingPos, startingPos + target, percent);
				if (objToPlaySound.audio != null && moveLoop != null && !objToPlaySound.audio.isPlaying) {
					objToPlaySound.audio.pitch = pitch;
					objToPlaySound.audio.clip = moveLoop;
					objToPlaySound.audio.loop = true;
					objToPlaySound.audio.Play();
				}
			} else {
				if (objToPlaySound.audio && objToPlaySound.audio.isPlaying)
					objToPlaySound.audio.Stop();
			}
		}
	}
}
