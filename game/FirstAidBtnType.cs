/*
 * Serializable enumeration of the two first aid choices: use it or decline.
 */
using System;

[Serializable]
public enum FirstAidBtnType
{
	USE_FIRST_AID,
	DECLINE_FIRST_AID
}
