/*
 * Declares two callbacks taking an MUIElement, plus twelve click, pointer, scroll, drag and hold
 * event kinds.
 */
using UnityEngine;

public delegate void MUIMouseOverCallback(MUIElement element);
public delegate void MUIMouseLeaveCallback(MUIElement element);

public enum MUIEvent
{
	Click,
	DoubleClick,
	MouseDown,
	MouseUp,
	MouseOver,
	NewMouseOver,
	MouseLeave,
	ScrollDown,
	ScrollUp,
	DragBegin,
	DragEnd,
	PressAndHold
}
