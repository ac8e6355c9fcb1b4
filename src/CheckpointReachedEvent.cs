/*
 * Serializable record of one checkpoint passage: vehicle, lap, checkpoint number, sector time, and
 * flags for personal and absolute best sector. The constructors only copy arguments, and the
 * parameterless one leaves null, zero and false.
 */
using System;

[Serializable]
public class CheckpointReachedEvent
{
	#region Constructors

	public CheckpointReachedEvent() {}

	public CheckpointReachedEvent(VehicleInterface vehicle, int lap, int checkpoint, float sectorTime, bool isPersonalBestSector, bool isAbsoluteBestSector)
	{
		this.vehicle			= vehicle;
		this.lap				= lap;
		this.checkpoint			= checkpoint;
		this.sectorTime			= sectorTime;
		this.isPersonalBestSector		= isPersonalBestSector;
		this.isAbsoluteBestSector		= isAbsoluteBestSector;
	}

	#endregion

	#region Fields

	public VehicleInterface vehicle;
	public int lap;
	public int checkpoint;
	public float sectorTime;
	public bool isPersonalBestSector;
	public bool isAbsoluteBestSector;

	#endregion
}
