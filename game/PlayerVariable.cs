/*
 * Serializable enumeration of eight tracked player values, from Score to CoinAmount.
 */
using System;

[Serializable]
public enum PlayerVariable
{
	Score,
	HighScore,
	StoryHighScore,
	WheelieTime,
	PoseTime,
	GameTime,
	CopDistance,
	CoinAmount
}
