/*
 * Serializable enumeration of thirteen selectable characters, starting with JakeMelton at zero.
 */
using System;

[Serializable]
public enum CurrentCharacter
{
	JakeMelton,
	Ricky,
	Megan,
	Jonny,
	JoeyHeavens,
	PocketMike,
	Kim,
	ScaryHarry,
	Krypton,
	BobbyDean,
	DrMocha,
	AgentNikita,
	MrsHampton
}
