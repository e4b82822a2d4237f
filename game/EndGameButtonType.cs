/*
 * Serializable enumeration of end-game button kinds: character select and the store.
 */
using System;

[Serializable]
public enum EndGameButtonType
{
	CharSelect,
	Store
}
