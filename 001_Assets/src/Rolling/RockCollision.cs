/*
 * Copies the average of this child collider's contact normals into the parent Rock's groundNormal
 * on every collision stay.
 */
using UnityEngine;

[RequireComponent( typeof( Rigidbody ) )]
public class RockCollision : MonoBehaviour {
	Rock rock;

	void Start( ) {
		if (transform.parent != null)
			rock = transform.parent.GetComponent<Rock>( );
	}

	void OnCollisionStay( Collision coll ) {
		Vector3 groundCenter = Vector3.zero;
		for (int i = 0; i < coll.contacts.Length; ++i)
			groundCenter += coll.contacts[i].normal;
		rock.groundNormal = groundCenter / coll.contacts.Length; 
	}
}
