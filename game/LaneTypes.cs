/*
 * Serializable enumeration of lane kinds: none, hazard, bonus, or bus lane.
 */
using System;

[Serializable]
public enum LaneTypes
{
	None,
	Hazard,
	Bonus,
	Bus
}
