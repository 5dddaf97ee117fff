/*
 * Three social event kinds: Facebook, Twitter and asking for a review.
 */
using UnityEngine;

public enum SocialEventType
{
	Facebook, 
	Twitter, 
	AskForReview
}
