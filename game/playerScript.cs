using System;
using UnityEngine;

/// <summary>
/// The player's bike. Its Update publishes the engine's smoothed frame time for turnAndLean.
/// </summary>
[Serializable]
public class playerScript : MonoBehaviour
{
	public static float smoothDeltaTime;

	public bool isAlive = true;

	public bool nailDeath;

	public virtual void Update()
	{
		smoothDeltaTime = Time.smoothDeltaTime;
	}
}
