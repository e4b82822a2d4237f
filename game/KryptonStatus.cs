/*
 * Serializable enumeration of Krypton status values: none, Krypton, villain, or hero.
 */
using System;

[Serializable]
public enum KryptonStatus
{
	None,
	Krypton,
	Villain,
	Hero
}
