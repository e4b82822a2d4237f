/*
 * Tilts the object from its sideways motion: each Update turns the x change since last frame into
 * yaw and roll targets, eases current angles toward them and adds them to base angles captured by
 * Restart. The same sideways speed sets a screech sound's volume, plays it once per threshold
 * crossing, and lowers the pitch of two looping sources. Restart must run before Update so base
 * angles exist and the first frame snaps.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class turnAndLean : MonoBehaviour
{
	private float leanPercent;

	/// <summary>
	/// Set in Start only for an object named PlayerObject; makes Restart load strengths from
	/// BikeSettings.
	/// </summary>
	private bool isPlayerObject;

	public turnAndLean()
	{
		leanStrength = 100f;
		turnStrength = 100f;
		smoothing = 0.1f;
		invSmoothing = 10;
		screechThreshold = 0.1f;
		pitchSmoothing = 20f;
		invPitchSmoothing = 0.05f;
		startPitchShift = true;
		curPitch = 1f;
		ff = true;
	}

	private Transform _transform;

	private float oldx;

	private Vector3 initialAngles;

	public float leanStrength;

	public float turnStrength;

	public float smoothing;

	/// <summary>
	/// Integer reciprocal of smoothing set in Restart; smoothing 0.3 truncates to 3.
	/// </summary>
	private int invSmoothing;

	[HideInInspector]
	public Vector3 curAngles;

	private Vector3 targetAngles;

	public AudioSource loopingSoundObject;

	public AudioSource loopingSoundObject2;

	public float screechThreshold;

	public bool screechHappened;

	public AudioSource screechSoundObject;

	public AudioClip screechSound;

	public AudioClip witchScreechSound;

	public playerScript plyr;

	public carBehavior carAI;

	public float targetPitch;

	public float pitchSmoothing;

	private float invPitchSmoothing;

	public bool enablePitchShift;

	public bool startPitchShift;

	public float curPitch;

	[HideInInspector]
	public bool ff;

	public bool noScreechSound;

	public virtual IEnumerator Start()
	{
		if (gameObject.name == "PlayerObject")
		{
			isPlayerObject = true;
		}
		Restart();
		// Awake's Restart ran before isPlayerObject was set, so this one loads BikeSettings; after
		// 12 seconds pitch shift returns unless a wheelie cleared startPitchShift.
		yield return new WaitForSeconds(12f);
		if (startPitchShift)
		{
			enablePitchShift = true;
		}
	}

	public virtual void SetWitchScreechSound()
	{
		screechSoundObject.clip = witchScreechSound;
	}

	public virtual void SetNormalScreechSound()
	{
		screechSoundObject.clip = screechSound;
	}

	public virtual void Update()
	{
		if (GlobalState.GetInstance().IsFrozen())
		{
			return;
		}
		if (plyr)
		{
			if (!plyr.isAlive)
			{
				return;
			}
			if (plyr.nailDeath)
			{
				return;
			}
		}
		if (carAI && !carAI.isAlive)
		{
			return;
		}
		float deltaTime = playerScript.smoothDeltaTime;
		if (!(deltaTime >= 0.001f))
		{
			return;
		}
		float speedX;
		if (ff)
		{
			speedX = 0f;
		}
		else
		{
			// Dividing by deltaTime*60 gives x change per sixtieth of a second; at deltaTime 1/60
			// the divisor is 1.
			speedX = (_transform.position.x - oldx) / (deltaTime * 60f);
		}
		targetAngles.x = targetPitch;
		// Rightward motion gives negative yaw and roll; speedX 0.05 with strength 100 gives -5
		// degrees.
		targetAngles.y = -speedX * turnStrength;
		targetAngles.z = -speedX * leanStrength;
		if (smoothing <= 0 || ff)
		{
			curAngles.y = targetAngles.y;
			curAngles.z = targetAngles.z;
		}
		else
		{
			// At 60 frames per second with invSmoothing 10, t is about 0.17 per frame.
			float t = deltaTime * invSmoothing;
			curAngles.y = Mathf.LerpUnclamped(curAngles.y, targetAngles.y, t);
			curAngles.z = Mathf.LerpUnclamped(curAngles.z, targetAngles.z, t);
			if (plyr)
			{
				if (!(Mathf.Abs(curAngles.y) >= 0.001f))
				{
					curAngles.y = 0;
				}
				if (!(Mathf.Abs(curAngles.z) >= 0.001f))
				{
					curAngles.z = 0;
				}
			}
		}
		if (pitchSmoothing <= 0 || ff)
		{
			curAngles.x = targetAngles.x;
		}
		else
		{
			curAngles.x = Mathf.LerpUnclamped(curAngles.x, targetAngles.x, deltaTime * invPitchSmoothing);
			if (plyr)
			{
				if (!(Mathf.Abs(curAngles.x) >= 0.001f))
				{
					curAngles.x = 0;
				}
			}
		}
		if (screechSoundObject != null && !noScreechSound)
		{
			float screechSpeed = Mathf.Abs(speedX);
			// Speed 0.2 gives volume 0.7 and a pitch drop of 0.06, so loops play at 0.94.
			float volume = Mathf.Clamp(screechSpeed * 3.5f, 0f, 1f);
			float pitchPercent = Mathf.Clamp(screechSpeed * 0.3f, 0f, 1f);
			screechSoundObject.volume = volume;
			if (enablePitchShift)
			{
				loopingSoundObject.pitch = curPitch - pitchPercent;
				loopingSoundObject2.pitch = curPitch - pitchPercent;
			}
			// Plays once on reaching the threshold, then re-arms only after speed drops below it.
			if (!(screechSpeed < screechThreshold) && !screechHappened)
			{
				screechHappened = true;
				screechSoundObject.Play();
			}
			else if (!(screechSpeed >= screechThreshold) && screechHappened)
			{
				screechHappened = false;
			}
		}
		_transform.eulerAngles = initialAngles + curAngles;
		oldx = _transform.position.x;
		ff = false;
	}

	public virtual void SetTargetPitch(float p)
	{
		targetPitch = p;
	}

	public virtual void Awake()
	{
		_transform = transform;
		plyr = GetComponent<playerScript>();
		carAI = GetComponent<carBehavior>();
		Restart();
	}

	public virtual void Restart()
	{
		if (isPlayerObject)
		{
			BikeSettings bs = BikeSettings.GetBikeSettings();
			// Without settings, Restart returns before resetting angles, sounds or flags.
			if (bs == null)
			{
				return;
			}
			leanStrength = bs.leanStrength;
			turnStrength = bs.turnStrength;
		}
		if (screechSoundObject != null)
		{
			screechSoundObject.clip = screechSound;
		}
		enablePitchShift = true;
		curPitch = 1f;
		initialAngles = curAngles = targetAngles = _transform.eulerAngles;
		ff = true;
		oldx = _transform.position.x;
		screechHappened = false;
		targetPitch = 0;
		if (!(smoothing <= 0))
		{
			invSmoothing = (int)(1f / smoothing);
		}
		if (!(pitchSmoothing <= 0))
		{
			invPitchSmoothing = 1f / pitchSmoothing;
		}
	}

	public virtual void OnWheelie()
	{
		// Clearing startPitchShift stops Start's delayed re-enable from undoing the wheelie's
		// pitch freeze.
		startPitchShift = false;
		enablePitchShift = false;
	}

	public virtual void WheelieOff()
	{
		enablePitchShift = true;
	}
}
