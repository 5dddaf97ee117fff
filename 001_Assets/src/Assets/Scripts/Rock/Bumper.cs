using UnityEngine;

/*
Bounces the ball: its velocity into the bumper is reflected off the contact normal (which points at the ball),
and the bumper adds strength along that normal.
*/
public class Bumper : MonoBehaviour
{
	public float strength = 20;

	public Vector3 Bump(ContactPoint contact, Vector3 incomingVelocity, SplineRock rock)
	{
		Vector3 normal = contact.normal;
		float into = Vector3.Dot(incomingVelocity, normal);
		if (into < 0)
		{
			incomingVelocity -= normal * (2 * into);
		}
		return incomingVelocity + normal * strength;
	}
}
