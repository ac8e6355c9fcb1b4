/*
 * Serializable driver traits whose floats all default to 1, plus a smoothOutput switch, on by
 * default, that sits beside smoothingFactor.
 */
using System;

[Serializable]
public class DriverTraits
{
	#region Fields

	public float        speed                   = 1f;
	public float        aggressiveness          = 1f;
	public float        anticipation            = 1f;
	public float        steeringSensibility     = 1f;
	public float        pitchSensibility        = 1f;
	public bool         smoothOutput            = true;
	public float        smoothingFactor         = 1f;

	#endregion
}
