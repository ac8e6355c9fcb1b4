/*
 * Serializable record of a vehicle's finished race with its fastest lap and total time; the
 * constructors only store arguments.
 */
using System;

[Serializable]
public class RaceCompletedEvent
{
	#region Constructors

	public RaceCompletedEvent() {}

	public RaceCompletedEvent(VehicleInterface vehicle, float fastestLap, float totalTime)
	{
		this.vehicle = vehicle;
		this.fastestLap = fastestLap;
		this.totalTime = totalTime;
	}

	#endregion

	#region Fields

	public VehicleInterface vehicle;
	public float fastestLap;
	public float totalTime;

	#endregion
}
