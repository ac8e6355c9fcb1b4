/*
 * Serializable record of a finished pit stop: vehicle, lap, stop type, and a stop time that is not
 * nullable. The constructors only store values.
 */
using System;

[Serializable]
public class PitStopCompletedEvent
{
	#region Constructors

	public PitStopCompletedEvent() {}

	public PitStopCompletedEvent(VehicleInterface vehicle, int lap, PitStopType pitStopType, float pitStopTime)
	{
		this.vehicle = vehicle;
		this.lap = lap;
		this.pitStopType = pitStopType;
		this.pitStopTime = pitStopTime;
	}

	#endregion

	#region Fields

	public VehicleInterface vehicle;
	public int lap;
	public float pitStopTime;
	public PitStopType pitStopType;

	#endregion
}
