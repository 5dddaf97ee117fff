/*
 * Two orientations for an MUI list: Vertical or Horizontal.
 */
using UnityEngine;

public enum MUIListDirection
{
	Vertical,
	Horizontal
}
