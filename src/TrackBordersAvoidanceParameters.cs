/*
 * Serializable track border avoidance settings: a switch that is on by default, plus a threshold
 * and four output values that all default to 1.
 */
using System;

[Serializable]
public class TrackBordersAvoidanceParameters
{
	#region Fields

	public bool     active                  = true;
	public float    threshold               = 1f;
	public float    throttle                = 1f;
	public float    brake                   = 1f;
	public float    steering                = 1f;
	public float    pitch                   = 1f;

	#endregion
}
