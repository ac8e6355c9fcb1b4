/*
 * Serializable drifting settings: an active switch that is on by default, three thresholds that
 * default to 10, and three output values that default to 1.
 */
using System;

[Serializable]
public class DriftingBehaviourParameters
{
	#region Fields

	public bool     active                  = true;
	public float    throttlingThreshold     = 10f;
	public float    brakingThreshold        = 10f;
	public float    counterSteeringThreshold= 10f;
	public float    throttle                = 1f;
	public float    brake                   = 1f;
	public float    counterSteering         = 1f;

	#endregion
}
