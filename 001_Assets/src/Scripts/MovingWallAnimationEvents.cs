/*
 * Plays a moving wall's sounds from animation events: a looping move clip on the AudioSource of
 * ObjToPlayFrom, and a one-shot impact sent through SoundManager. Start puts the loop clip on that
 * source, adding a source if there is none, so the play and stop methods rely on Start having run.
 * The impact method stops the loop first, then fills SoundManager.data and calls PlayOneShot.
 */
using UnityEngine;

[AddComponentMenu("Animation Events/Moving Wall Animation Events")]
public class MovingWallAnimationEvents : MonoBehaviour {
	public	AudioClip moveLoop;
	public	AudioClip wallImpact;
	public	GameObject ObjToPlayFrom;
	public	float pitch = 1.0f;
	
	// Use this for initialization
	void Start () {
		//AudioSource check
		if( ObjToPlayFrom.audio == null)
		{
			// The added source gets only the clip; its other settings, including the distances
			// later copied for impacts, keep their defaults.
			ObjToPlayFrom.AddComponent<AudioSource>().clip = moveLoop;
			GeneratedPlugin.DebugLog("MOVING WALL: NO AUDIO SOURCE ATTACHED CREATING ONE WITH NO PARAMS");
		}
		else
		{
			ObjToPlayFrom.audio.clip = moveLoop;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		
	}
	
	public void PlayMoveLoop()
	{
		if( moveLoop != null)
		{
			if( ObjToPlayFrom.audio.clip != moveLoop)
			{
				ObjToPlayFrom.audio.clip = moveLoop;
			}	
			
			// Repeated events leave a running loop alone, so it keeps the pitch picked when it
			// began.
			if( !ObjToPlayFrom.audio.isPlaying)
			{	
				// With pitch 1.0 this picks from 0.95 to 1.1.
				ObjToPlayFrom.audio.pitch = Random.Range(pitch - 0.05f, pitch + 0.1f);
				ObjToPlayFrom.audio.loop = true;
				ObjToPlayFrom.audio.Play();
			}
		}
	}
	
	public void StopMoveLoop()
	{
		if( moveLoop != null)
		{
			// The clip check stops only the move loop, not another clip on the same source.
			if( ObjToPlayFrom.audio.clip == moveLoop && ObjToPlayFrom.audio.isPlaying)
			{	
				ObjToPlayFrom.audio.Stop();
			}	
		}
	}
	
	public void PlayWallStopImpact()
	{
			//audio and stop move sound
		if( moveLoop != null)
		{
			if( ObjToPlayFrom.audio.clip == moveLoop && ObjToPlayFrom.audio.isPlaying)
			{	
				ObjToPlayFrom.audio.Stop();
			}	
		}
			
		if( SoundManager.instance != null && wallImpact != null)
		{
			// With pitch 1.0 the impact plays at 0.9 to 1.1.
			float randomPitch = Random.Range(pitch - 0.1f, pitch + 0.1f);
			
			if( ObjToPlayFrom != null)
			{
				SoundManager.data.clip = wallImpact;
				SoundManager.data.pos = gameObject.transform.position;
				SoundManager.data.volume = 1.0f;
				SoundManager.data.pitch = randomPitch;
				SoundManager.data.master = ObjToPlayFrom.transform;
				// The impact's falloff distances are copied from the loop's source.
				SoundManager.data.minDistance = ObjToPlayFrom.audio.minDistance;
				SoundManager.data.maxDistance = ObjToPlayFrom.audio.maxDistance;
				SoundManager.PlayOneShot();
			}
			else
			{
				SoundManager.data.clip = wallImpact;
				SoundManager.data.pos = gameObject.transform.position;
				SoundManager.data.volume = 1.0f;
				SoundManager.data.pitch = randomPitch;
				SoundManager.data.master = gameObject.transform;
				// Without ObjToPlayFrom, the impact follows the wall itself with fixed 15 to 85
				// distances.
				SoundManager.data.minDistance = 15.0f;
				SoundManager.data.maxDistance = 85.0f ;
				SoundManager.PlayOneShot();
			}
		}
	}
}
