/*
 * Serializable pit-out record with vehicle, lap, pit lane time and stop type. pitStopTime is
 * nullable, and the four-argument constructor passes null to mark it absent.
 */
using System;

[Serializable]
public class PitOutEvent
{
	#region Constructors

	public PitOutEvent() {}

	public PitOutEvent(VehicleInterface vehicle, int lap, float pitLaneTime, PitStopType pitStopType)
		: this(vehicle, lap, pitLaneTime, pitStopType, null) {}

	public PitOutEvent(VehicleInterface vehicle, int lap, float pitLaneTime, PitStopType pitStopType, float? pitStopTime)
	{
		this.vehicle			= vehicle;
		this.lap				= lap;
		this.pitLaneTime		= pitLaneTime;
		this.pitStopType		= pitStopType;
		this.pitStopTime		= pitStopTime;
	}

	#endregion

	#region Fields

	public VehicleInterface vehicle;
	public int lap;
	public float pitLaneTime;
	public float? pitStopTime;
	public PitStopType pitStopType;

	#endregion
}
