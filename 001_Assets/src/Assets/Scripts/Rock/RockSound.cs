using UnityEngine;

/*
The ball's sounds, played by SplineRock through SoundManager.
*/
public class RockSound : MonoBehaviour
{
	public AudioClip fallingSound;
	public AudioClip[] landingSound;
}
