using System;

/// <summary>
/// The game's shared state; turnAndLean holds still while it is frozen.
/// </summary>
[Serializable]
public class GlobalState
{
	private static GlobalState instance;

	public bool frozen;

	public static GlobalState GetInstance()
	{
		if (instance == null)
		{
			instance = new GlobalState();
		}
		return instance;
	}

	public virtual bool IsFrozen()
	{
		return frozen;
	}
}
