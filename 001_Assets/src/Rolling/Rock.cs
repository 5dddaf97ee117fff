/*
 * Rolling-ball controller that steers a Rigidbody along the ground it touches. Input arrives
 * through public calls such as TurnLeft, Jump or ReceiveImpulse that only set fields, and each
 * FixedUpdate consumes them in ManageTurns and then ManageMovement. Collision callbacks refresh
 * groundNormal and groundHitThisFrame; FixedUpdate clears the flag after use, so ground-dependent
 * actions see only contacts reported since the previous physics step.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Rock : MonoBehaviour {
	public float turnSpeed = 90.0f;
	public float stepImpulse = 10.0f;
	public float impulseDuration = 0.25f;

	public float velToForceExplode = 100;
	public float explodeUpdward = 2;
	public float explodeRadius;

	internal float turnCommitment = 0.0f;
	float impulseTimer = 0.0f;

	internal Vector3 groundNormal = new Vector3(0, 1, 0);
	internal SphereCollider  sphere;
	Rigidbody body;
	internal bool groundHitThisFrame = false;
	bool justTeleported = false;
	internal bool jump = false;
	public float jumpForce;
	
	internal GameObject bonkObj;

	internal Vector3 velocity { get { return body.velocity; } }

	internal static int collisionMask = ~( (1<<9) | (1<<2) );

	void Start( ) {
		sphere = GetComponentInChildren<SphereCollider>( );
		body = GetComponentInChildren<Rigidbody>( );
		
		Camera.main.SendMessage("SetTarget", transform);
		
		Reset( );
	}

	void Reset( ) {
		body.velocity = Vector3.zero;
		groundNormal = Vector3.up;

		body.maxAngularVelocity = 35;
	}

	
	void FixedUpdate( ) {
		rigidbody.WakeUp();
		if (justTeleported) {
			body.isKinematic = false;
			justTeleported = false;
		}

		ManageTurns( );
		ManageMovement( );

		groundHitThisFrame = false;
 	}

	void ManageTurns( ) {
		// Reverse direction if moving in the wrong direction
		bool reverse = Vector3.Dot( velocity, GetGroundForward( ) ) < 0;
		if (reverse) {
			// Turning the body 180 degrees about the ground normal, angular velocity included,
			// makes ground-forward face the way it is already moving.
			Quaternion reverseRotation = Quaternion.AngleAxis( 180, groundNormal );
			transform.rotation = reverseRotation * transform.rotation;
			body.angularVelocity = reverseRotation * body.angularVelocity;
		}

		// Do turn from joystick
		if (Mathf.Abs( turnCommitment ) > 0) {
			// turnSpeed is in degrees per second scaled by turnCommitment (-1, 0 or 1); with 90
			// and a 0.02 s fixed step that is 1.8 degrees per step.
			float turnAmount = turnSpeed * turnCommitment;
			Quaternion turnRotation = Quaternion.AngleAxis( turnAmount * Time.deltaTime, groundNormal );
			transform.rotation = turnRotation * transform.rotation;
			body.angularVelocity = turnRotation * body.angularVelocity;
		}

		// Keep right axis normal to ground
		Quaternion upright = Quaternion.LookRotation( GetGroundForward( ), groundNormal );
		// Rotates the current right axis onto the right axis of a frame built from ground-forward
		// and the normal, keeping the roll axis parallel to the ground.
		Quaternion uprightChange = Quaternion.FromToRotation( transform.right, upright * Vector3.right );
		transform.rotation = uprightChange * transform.rotation;

		// Make sure net angular velocity is reflected in our rotation
		body.angularVelocity = uprightChange * body.angularVelocity;

		// Flip linear velocity vector if we are reversing
		if (groundHitThisFrame) {
			// On ground contact the horizontal speed is kept but pointed along the flattened
			// ground-forward, negated when reverse was set this step; vertical velocity is
			// unchanged.
			Vector3 horzVelocity = velocity;
			horzVelocity.y = 0;
			Vector3 forward = GetGroundForward( );
			forward.y = 0;
			horzVelocity = horzVelocity.magnitude * forward.normalized;
			if (reverse)
				horzVelocity *= -1;
			horzVelocity.y = velocity.y;

			body.velocity = horzVelocity;
		}



		// Kill off angular velocity that is not around the ground normal
		float proj = Vector3.Dot( groundNormal, body.angularVelocity );
		// Subtracting the projection removes the spin component about groundNormal, leaving
		// rotation about axes in the ground plane.
		body.angularVelocity -= proj * groundNormal;
	}

	void ManageMovement( ) {
		Vector3 forward = GetGroundForward( );

		// Impulse from stairs input
		if (impulseTimer > 0) {
			impulseTimer -= Time.deltaTime;
			// Pushing at the top of the sphere both accelerates the body and adds rolling torque,
			// for as long as impulseTimer stays positive.
			body.AddForceAtPosition( forward * stepImpulse, transform.position + groundNormal * sphere.radius );
		}

		if (jump) {
			// The request is cleared every step, so a jump fires only if a ground contact was
			// reported since the previous step.
			if (groundHitThisFrame) {
				body.AddForce( groundNormal * body.mass * jumpForce );
			}
			jump = false;
		}
	}

	public void Teleport( Transform t ) {
		if (t == null) return;

		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;
		body.position = t.position;
		body.rotation = t.rotation;
		transform.position = t.position;
		transform.rotation = t.rotation;

		// We need to disable physics in order for the teleport to work, so we do it at the beginning of the next frame
		justTeleported = true; // FixedUpdate( ) reenables physics
		body.isKinematic = true;
	}

	public void ReceiveImpulse( ) {
		impulseTimer = impulseDuration;
	}
	
	public void ReceiveImpulseSmall() {
		// An eighth of the full duration: 0.25 s becomes 0.03125 s.
		impulseTimer = impulseDuration / 8;
	}

	public void NoTurn( ) {
		turnCommitment = 0.0f;
	}

	public void TurnLeft( ) {
		turnCommitment = -1.0f;
	}

	public void TurnRight( ) {
		turnCommitment = 1.0f;
	}

	public void Jump( ) {
		jump = true;
	}

	public float GetSpeed( ) {
		return body.velocity.magnitude;
	}

	public Vector3 GetGroundNormal( ) {
		return groundNormal;
	}

	public Quaternion GetGroundRotation( ) {
		return Quaternion.LookRotation( GetGroundForward( ), groundNormal );
	}

	public Vector3 GetGroundForward( ) {
		// Projects transform.right onto the ground plane and crosses it with the normal; for right
		// (1,0,0) and normal (0,1,0) it returns (0,0,1). The result is not normalized.
		Vector3 right = Vector3.Cross( transform.right, groundNormal );
		Vector3 arbiraryTangent = Vector3.Cross( groundNormal, right );
		return Vector3.Cross( arbiraryTangent, groundNormal );
	}

	void OnCollisionStay( Collision coll ) {
		// Contacts with other rigidbodies are ignored; the normal is the plain average of the
		// contact normals, not renormalized.
		if (coll.rigidbody != null) return;

		Vector3 groundCenter = Vector3.zero;
		for (int i = 0; i < coll.contacts.Length; ++i)
			groundCenter += coll.contacts[i].normal;
		groundNormal = groundCenter / coll.contacts.Length; 
		groundHitThisFrame = true;
	}
	void OnCollisionEnter(Collision coll) {
		if (coll.rigidbody != null) {
				bonkObj = coll.gameObject;
				Vector3 impactPoint = new Vector3();
				for (int i = 0; i < coll.contacts.Length; ++i)
					impactPoint += coll.contacts[i].point;
				impactPoint /= coll.contacts.Length;
				
				// The push scales with the ball's speed: at speed 5 and velToForceExplode 100 the
				// explosion force is 500.
				coll.rigidbody.AddExplosionForce(velocity.magnitude*velToForceExplode, transform.position, explodeRadius, explodeUpdward);
		}
	}

	void OnCollisionExit(Collision coll) {
		if (bonkObj == coll.gameObject) {
			bonkObj = null;
		}
	}


}
