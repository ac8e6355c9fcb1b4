/*
 * Serializable raycast avoidance settings: layer masks, ray shape and sweep settings, and six
 * distance bands, with front, side and rear bands for both obstacles and vehicles. Two read-only
 * properties reduce the bands to one overall distance range.
 */
using System;
using UnityEngine;

[Serializable]
public class RaycastCollisionAvoidanceParameters
{
	#region Fields

	public LayerMask                        otherVehiclesLayers;
	public LayerMask                        otherObstaclesLayers;
	public float                            raycastRadius;
	public bool                             raycastIgnoreSlope;
	public Vector3                          raycastOffset           = Vector3.zero;
	public int                              raycastCount            = 16;
	public float                            raycastSweepAngle       = 360f;
	public float                            raycastSweepTime        = 1f;
	/// <summary>
	/// With these arguments the band spans 4 to 25, with throttle -1, brake 2 and steer 2 at the
	/// min end, and throttle -0.3, brake 0 and steer 1 at the max end.
	/// </summary>
	public RaycastCollisionAvoidanceBehaviour frontObstacles        = new RaycastCollisionAvoidanceBehaviour(4f, 25f, -1f, 2f, 2f, -0.3f, 0f, 1f);
	public RaycastCollisionAvoidanceBehaviour sideObstacles         = new RaycastCollisionAvoidanceBehaviour(2f, 5f, 0f, 0f, 0f, 0f, 0f, 0f);
	public RaycastCollisionAvoidanceBehaviour rearObstacles         = new RaycastCollisionAvoidanceBehaviour(4f, 10f, 0f, 0f, 0f, 0f, 0f, 0f);
	public RaycastCollisionAvoidanceBehaviour frontVehicles         = new RaycastCollisionAvoidanceBehaviour(4f, 25f, -1f, 2f, 2f, -0.3f, 0f, 1f);
	public RaycastCollisionAvoidanceBehaviour sideVehicles          = new RaycastCollisionAvoidanceBehaviour(2f, 5f, 0f, 0f, 0f, 0f, 0f, 0f);
	public RaycastCollisionAvoidanceBehaviour rearVehicles          = new RaycastCollisionAvoidanceBehaviour(4f, 10f, 0f, 0f, 0f, 0f, 0f, 0f);

	#endregion

	#region Properties

	/// <summary>
	/// Smallest minDistance among the six bands. A null band counts as infinity so it never wins.
	/// With the defaults, min(4, 2, 4, 4, 2, 4) gives 2, and if all six are null the result is
	/// infinity.
	/// </summary>
	public float raycastMinDistance
	{
		get
		{
			return Mathf.Min
			(
				new float[]
				{
					(frontObstacles != null) ? frontObstacles.minDistance : Mathf.Infinity,
					(sideObstacles != null) ? sideObstacles.minDistance : Mathf.Infinity,
					(rearObstacles != null) ? rearObstacles.minDistance : Mathf.Infinity,
					(frontVehicles != null) ? frontVehicles.minDistance : Mathf.Infinity,
					(sideVehicles != null) ? sideVehicles.minDistance : Mathf.Infinity,
					(rearVehicles != null) ? rearVehicles.minDistance : Mathf.Infinity,
				}
			);
		}
	}

	/// <summary>
	/// Largest maxDistance among the bands, with a null band counted as 0. The defaults give
	/// max(25, 5, 10, 25, 5, 10) = 25, and if all are null the result is 0.
	/// </summary>
	public float raycastMaxDistance
	{
		get
		{
			return Mathf.Max
			(
				new float[]
				{
					(frontObstacles != null) ? frontObstacles.maxDistance : 0,
					(sideObstacles != null) ? sideObstacles.maxDistance : 0,
					(rearObstacles != null) ? rearObstacles.maxDistance : 0,
					(frontVehicles != null) ? frontVehicles.maxDistance : 0,
					(sideVehicles != null) ? sideVehicles.maxDistance : 0,
					(rearVehicles != null) ? rearVehicles.maxDistance : 0,
				}
			);
		}
	}

	#endregion
}
