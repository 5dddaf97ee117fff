/// <summary>
/// Three axis-pair choices plus None, implicitly numbered 0 to 3 in order.
/// </summary>
public enum FlipAxis {
	
	YZ,
	XZ,
	XY,
	None
}
