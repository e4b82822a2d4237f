using System;
using UnityEngine;

/// <summary>
/// A traffic car; once wrecked it is no longer alive.
/// </summary>
[Serializable]
public class carBehavior : MonoBehaviour
{
	public bool isAlive = true;
}
