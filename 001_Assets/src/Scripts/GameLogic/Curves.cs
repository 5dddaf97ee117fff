using UnityEngine;

[ExecuteInEditMode] 
public enum TimeCurve
{
	Linear,
	Sin,
	Squared,
	Sqrt,
	BackEase
}
