/*
 * Serializable record of a final vehicle order, kept in an array that is not null after either
 * constructor.
 */
using System;

[Serializable]
public class RaceEndEvent
{
	#region Constructors

	public RaceEndEvent()
	{
		clasification = new VehicleInterface[0];
	}

	public RaceEndEvent(VehicleInterface[] clasification)
	{
		// Copies into a new array, so later changes to the caller's array do not reorder this
		// event. The vehicles themselves are shared, and a null argument throws at Length.
		this.clasification = new VehicleInterface[clasification.Length];
		for (var i = 0; i < clasification.Length; i++)
		{
			this.clasification[i] = clasification[i];
		}
	}

	#endregion

	#region Fields

	public VehicleInterface[] clasification;

	#endregion
}
