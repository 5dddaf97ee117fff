/*
 * Gives the attached AudioSource a random pitch between minPitch and maxPitch once, at start.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
[AddComponentMenu("Audio/Pitch Randomizer")]

public class PitchRandomizer : MonoBehaviour {
	public float minPitch = 0.85f;
	public float maxPitch = 1.15f;

	void Start () {
		if (audio != null)
			audio.pitch = Random.Range(minPitch, maxPitch);
		
		}
		
	// Update is called once per frame
	void Update () {
	
	}
}
