/*
 * Serializable enumeration of random categories, with NumCategories last as their count, eight.
 */
using System;

[Serializable]
public enum RandomCategory
{
	Gifts,
	Vocals,
	JumpVocals,
	LandedVocals,
	GiftPickupVocals,
	PulledOverVocals,
	Scenarios,
	Cops,
	NumCategories
}
