/*
 * Serializable record holding one vehicle; the parameterless constructor leaves it null.
 */
using System;

[Serializable]
public class RaceStartEvent
{
	#region Constructors

	public RaceStartEvent() {}

	public RaceStartEvent(VehicleInterface vehicle)
	{
		this.vehicle = vehicle;
	}

	#endregion

	#region Fields

	public VehicleInterface vehicle;

	#endregion
}
