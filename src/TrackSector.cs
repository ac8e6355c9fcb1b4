/// <summary>
/// A stretch of the track, from the lap fraction where it starts to where the next one starts, with
/// the modifiers that the AI drives it by; 1 leaves the behaviour unchanged.
/// </summary>
[System.Serializable]
public class TrackSector {

	public float start;
	public float gripModifier = 1f;
	public float decelerationModifier = 1f;
	/// <summary>
	/// How far ahead the AI aims, as a lap fraction.
	/// </summary>
	public float lookAheadDistance = 0.05f;
}
