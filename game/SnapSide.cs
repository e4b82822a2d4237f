/*
 * Serializable enumeration of eight snap sides, clockwise from TopLeft around to Top.
 */
using System;

[Serializable]
public enum SnapSide
{
	TopLeft,
	Left,
	BottomLeft,
	Bottom,
	BottomRight,
	Right,
	TopRight,
	Top
}
