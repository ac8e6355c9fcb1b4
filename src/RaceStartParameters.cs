/*
 * Serializable race start settings: a switch that is off by default, a duration that defaults to
 * 5, and five multipliers that default to 1.
 */
using System;

[Serializable]
public class RaceStartParameters
{
	#region Fields

	public bool         enabled;
	public float        duration                = 5f;
	public float        speed                   = 1f;
	public float        aggressiveness          = 1f;
	public float        anticipation            = 1f;
	public float        steeringSensibility     = 1f;
	public float        pitchSensibility        = 1f;

	#endregion
}
