/*
 * Serializable enumeration of nine vehicle names, including enemy moto and enemy car.
 */
using System;

[Serializable]
public enum CarName
{
	Sedan,
	Tahoe,
	Mustang,
	Lotus,
	Semi,
	Hurst,
	Bus,
	EnemyMoto,
	EnemyCar
}
