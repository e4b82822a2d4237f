/*
 * Serializable enumeration of twelve named bike sound states, from wheelie to start.
 */
using System;

[Serializable]
public enum BikeSoundState
{
	WheelieUp,
	Deaccelerate,
	Accelerate,
	WheelieDown,
	Paused,
	MotoLoop,
	Jump,
	Land,
	Busted,
	BustedStop,
	NoSound,
	Start
}
