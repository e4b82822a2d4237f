using System;
using UnityEngine;

/// <summary>
/// The lean and turn strength of the bike in play.
/// </summary>
[Serializable]
public class BikeSettings : MonoBehaviour
{
	private static BikeSettings current;

	public float leanStrength = 100f;

	public float turnStrength = 100f;

	public static BikeSettings GetBikeSettings()
	{
		return current;
	}

	public virtual void Awake()
	{
		current = this;
	}

	public virtual void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}
}
