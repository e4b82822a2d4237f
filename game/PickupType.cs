/*
 * Serializable enumeration of pickup kinds, with None at zero and ten values total.
 */
using System;

[Serializable]
public enum PickupType
{
	None,
	Gift,
	Coin,
	Pumpkin,
	BonusFrenzy,
	BonusMagnet,
	BonusMegaCoin,
	RocketPart,
	BonusScoreMultiplier,
	BonusDailyCoin
}
