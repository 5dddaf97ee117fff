/*
 * Three vertical text alignments; Center is first, so default(TextVAlignment) is Center.
 */
using UnityEngine;

 public enum TextVAlignment { Center, Top, Bottom }
