/*
 * Serializable enumeration of score submission progress, from session request to success.
 */
using System;

[Serializable]
public enum ScoreSubmitStatus
{
	None,
	WaitingForSessionId,
	GotSessionId,
	ErrorGettingSessionId,
	Submitting,
	SubmitError,
	Success
}
