/*
 * Serializable record of a vehicle and a lap number; the parameterless constructor leaves both at
 * their defaults.
 */
using System;

[Serializable]
public class PitInEvent
{
	#region Constructors

	public PitInEvent() {}

	public PitInEvent(VehicleInterface vehicle, int lap)
	{
		this.vehicle		= vehicle;
		this.lap			= lap;
	}

	#endregion

	#region Fields

	public VehicleInterface vehicle;
	public int lap;

	#endregion
}
