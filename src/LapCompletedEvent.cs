/*
 * Serializable record of a completed lap: vehicle, lap number, lap time, and flags for personal
 * and absolute best lap; the constructors only store arguments.
 */
using System;

[Serializable]
public class LapCompletedEvent
{
	#region Constructors

	public LapCompletedEvent() {}

	public LapCompletedEvent(VehicleInterface vehicle, int lap, float lapTime, bool isPersonalBestLap, bool isAbsoluteBestLap)
	{
		this.vehicle = vehicle;
		this.lap = lap;
		this.lapTime = lapTime;
		this.isPersonalBestLap = isPersonalBestLap;
		this.isAbsoluteBestLap = isAbsoluteBestLap;
	}

	#endregion

	#region Fields

	public VehicleInterface vehicle;
	public int lap;
	public float lapTime;
	public bool isPersonalBestLap;
	public bool isAbsoluteBestLap;

	#endregion
}
