/*
 * Serializable speed limiter settings: a switch that is off by default, a maximum speed and an
 * activation time.
 */
using System;

[Serializable]
public class SpeedLimiterParameters
{
	#region Fields

	public bool     active;
	public float    maxSpeed                = 80f;
	public float    activationTime          = 0.075f;

	#endregion
}
