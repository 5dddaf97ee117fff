/*
 * Three progression modes: JumpSlalom, SlopeStyle and FreeStyle.
 */
using UnityEngine;

public enum ProgressionMode 
{
	JumpSlalom, 
	SlopeStyle, 
	FreeStyle 
}
