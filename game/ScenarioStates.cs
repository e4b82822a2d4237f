/*
 * Serializable enumeration of seven scenario steps, from Hold through SpawnFinishLine.
 */
using System;

[Serializable]
public enum ScenarioStates
{
	Hold,
	PrepareScenario,
	ExecuteScenario,
	CheckEndScenario,
	FinishScenario,
	FinishLevel,
	SpawnFinishLine
}
