/*
 * Serializable bundle of AI settings that holds one object each for driver traits, race start,
 * drifting, crash recovery and the two kinds of avoidance.
 */
using System;

[Serializable]
public class AIParameters
{
	#region Fields

	public DriverTraits                     traits;
	public RaceStartParameters              raceStart;
	public DriftingBehaviourParameters      driftingBehaviour;
	public CrashRecoveryParameters          crashRecovery;
	public CollisionAvoidanceParameters     collisionAvoidance;
	public TrackBordersAvoidanceParameters  trackBordersAvoidance;

	#endregion
}
