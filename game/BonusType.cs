/*
 * Serializable enumeration of sixteen bonus kinds plus a None value at the end.
 */
using System;

[Serializable]
public enum BonusType
{
	Car,
	Wheelie,
	Jump,
	JumpTrick,
	LandedJump,
	Slalom,
	BonusCone,
	HazardCone,
	Gift,
	Coin,
	MegaCoin,
	Bonus,
	RocketPickup,
	DailyBonusCoin,
	DailyBonusFirstAid,
	EnemyMotoNeutralized,
	None
}
