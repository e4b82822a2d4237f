/*
 * Serializable enumeration of vocal sample kinds, with None first and twelve values.
 */
using System;

[Serializable]
public enum VocalSampleType
{
	None,
	GiftPickup,
	Jump,
	Land,
	PulledOver,
	NailWarningVocals,
	NailDeathVocals,
	RocketBoost,
	RocketPickup,
	RocketBoostFinished,
	Crash,
	JumpBonus
}
