/*
 * Ten powerup values; None is first, so default(Powerup) is None.
 */
using UnityEngine;

public enum Powerup
{
	None,
	DoublePoints,
	SpeedBoost,
	Bullet,
	Blaster,
	HighJump,
	BulletExplosion,
	newEffect,
	Multiball,
	Ghost
}
