/*
 * Serializable enumeration of cone colours orange, red and green, plus None.
 */
using System;

[Serializable]
public enum GameConeType
{
	Orange,
	Red,
	Green,
	None
}
