/*
 * Names three kinds of Parse operation: Normal, User and Login.
 */
using UnityEngine;

public enum ParseOperationType
{
	Normal,
	User,
	Login
}
