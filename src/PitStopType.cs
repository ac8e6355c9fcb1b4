/// <summary>
/// What a vehicle did in the pits.
/// </summary>
public enum PitStopType
{
	DriveThrough,
	Stop,
}
