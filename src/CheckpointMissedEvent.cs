/*
 * Serializable record pairing a vehicle with a lap and three checkpoint numbers: previous,
 * expected and reached. The constructors only store values, and the empty one leaves the defaults.
 */
using System;

[Serializable]
public class CheckpointMissedEvent
{
	#region Constructors

	public CheckpointMissedEvent() {}

	public CheckpointMissedEvent(VehicleInterface vehicle, int lap, int previousCheckpoint, int expectedCheckpoint, int reachedCheckpoint)
	{
		this.vehicle = vehicle;
		this.lap = lap;
		this.previousCheckpoint = previousCheckpoint;
		this.expectedCheckpoint = expectedCheckpoint;
		this.reachedCheckpoint = reachedCheckpoint;
	}

	#endregion

	#region Fields

	public VehicleInterface vehicle;
	public int lap;
	public int previousCheckpoint;
	public int expectedCheckpoint;
	public int reachedCheckpoint;

	#endregion
}
