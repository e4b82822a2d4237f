/*
 * Serializable enumeration of Nikita states: driving, aiming left or right, post-fire, melee.
 */
using System;

[Serializable]
public enum NikitaState
{
	Driving,
	AimLeft,
	AimRight,
	PostFire,
	Melee
}
