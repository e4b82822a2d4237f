/*
 * Serializable enumeration of six signed axis directions along X, Y and Z.
 */
using System;

[Serializable]
public enum EffectDirection
{
	PositiveX,
	NegativeX,
	PositiveY,
	NegativeY,
	PositiveZ,
	NegativeZ
}
