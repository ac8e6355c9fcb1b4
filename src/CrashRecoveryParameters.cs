/*
 * Serializable crash recovery tuning: a time, an angle, and throttle, brake and steering values,
 * each with a default set where it is declared.
 */
using System;

[Serializable]
public class CrashRecoveryParameters
{
	#region Fields

	public float                        time                    = 3.5f;
	public float                        angle                   = 40f;
	public float                        throttle                = 1f;
	public float                        brake                   = 1f;
	public float                        steering                = 1f;

	#endregion
}
