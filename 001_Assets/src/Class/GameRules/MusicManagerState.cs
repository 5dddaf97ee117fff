/*
 * Four music manager states: idling, fading in, playing and fading out.
 */
using UnityEngine;

public enum MusicManagerState
{
	Idling,
	FadingIn,
	Playing,
	FadingOut
}
