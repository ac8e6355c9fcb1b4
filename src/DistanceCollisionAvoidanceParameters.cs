/*
 * Serializable settings for distance-based avoidance: an obstacle tag, a safety distance,
 * overtaking and defending offsets and bonuses, and a steering reaction.
 */
using System;

[Serializable]
public class DistanceCollisionAvoidanceParameters
{
	#region Fields

	public string   obstaclesTag;

	public float    safetyDistanceBetweenCars   = 1f;
	public float    overtakingSteeringOffset    = 1f;
	public float    overtakingSpeedBonus        = 1f;
	public float    defendingSteeringOffset     = 1f;
	public float    defendingSpeedBonus         = 1f;
	public float    steeringReaction            = 1f;

	#endregion
}
