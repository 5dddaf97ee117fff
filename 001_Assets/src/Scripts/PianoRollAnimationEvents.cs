/*
 * Animation event hook that plays a glissando clip on this object's required AudioSource,
 * replacing any clip it held.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
[AddComponentMenu("Animation Events/Piano Roll Animation Events")]
public class PianoRollAnimationEvents : MonoBehaviour {
	public	AudioClip glissandoBegin;
	
	// Use this for initialization
	void Start () {
	}
	
	public void PlayPianoGlissando()
	{		
		if( glissandoBegin != null)
		{
			audio.clip = glissandoBegin;
			audio.Play();
		}
	}	
}
