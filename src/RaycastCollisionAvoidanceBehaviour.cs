/*
 * Serializable distance band: minDistance and maxDistance, with throttle, brake and steer values
 * for each of the two ends.
 */
using System;

[Serializable]
public class RaycastCollisionAvoidanceBehaviour
{
	#region Constructors

	public RaycastCollisionAvoidanceBehaviour() {}

	/// <summary>
	/// Arguments go in this order: min, max, the three min-end values, then the three max-end
	/// values. The empty constructor keeps the initializers, so the three max-end values stay 0.
	/// </summary>
	public RaycastCollisionAvoidanceBehaviour(float minDistance, float maxDistance, float minDistanceThrottle, float minDistanceBrake, float minDistanceSteer, float maxDistanceThrottle, float maxDistanceBrake, float maxDistanceSteer)
	{
		this.minDistance        = minDistance;
		this.maxDistance        = maxDistance;
		this.minDistanceThrottle= minDistanceThrottle;
		this.minDistanceBrake   = minDistanceBrake;
		this.minDistanceSteer   = minDistanceSteer;
		this.maxDistanceThrottle= maxDistanceThrottle;
		this.maxDistanceBrake   = maxDistanceBrake;
		this.maxDistanceSteer   = maxDistanceSteer;
	}

	#endregion

	#region Fields

	public float minDistance            = 1f;
	public float maxDistance            = 5f;
	public float minDistanceThrottle    = 1f;
	public float minDistanceBrake       = 1f;
	public float minDistanceSteer       = 2f;
	public float maxDistanceThrottle;
	public float maxDistanceBrake;
	public float maxDistanceSteer;

	#endregion
}
