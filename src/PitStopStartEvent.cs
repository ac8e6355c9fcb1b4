/*
 * Serializable pit stop start record. The three-argument constructor passes a null planned time,
 * so pitStopPlannedTime holds a value only when a caller supplies one.
 */
using System;

[Serializable]
public class PitStopStartEvent
{
	#region Constructors

	public PitStopStartEvent() {}

	public PitStopStartEvent(VehicleInterface vehicle, int lap, PitStopType pitStopType)
		: this(vehicle, lap, pitStopType, null) {}

	public PitStopStartEvent(VehicleInterface vehicle, int lap, PitStopType pitStopType, float? pitStopPlannedTime)
	{
		this.vehicle = vehicle;
		this.lap = lap;
		this.pitStopType = pitStopType;
		this.pitStopPlannedTime = pitStopPlannedTime;
	}

	#endregion

	#region Fields

	public VehicleInterface vehicle;
	public int lap;
	public PitStopType pitStopType;
	public float? pitStopPlannedTime;

	#endregion
}
