/*
 * Per-touch state in one struct: three Vector2 positions and five flags.
 */
using UnityEngine;

internal struct TouchInfo
{
	public Vector2 position, downPosition, deltaPosition;
	public bool down, pressed, up, active, handled;
}
