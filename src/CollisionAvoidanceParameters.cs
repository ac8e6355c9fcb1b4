/*
 * Serializable settings that pick the avoidance method, Both by default, with separate parameter
 * objects for distance-based and raycast-based avoidance.
 */
using System;

[Serializable]
public class CollisionAvoidanceParameters
{
	#region Nested Types

	public enum AvoidanceMethod
	{
		None                            = 0,
		Distances                       = 1,
		Raycasts                        = 2,
		/// <summary>
		/// Its value 3 equals Distances | Raycasts (1 | 2).
		/// </summary>
		Both                            = 3,
	}

	#endregion

    #region Fields

    public AvoidanceMethod              method                      = AvoidanceMethod.Both;
    public DistanceCollisionAvoidanceParameters distanceParameters;
    public RaycastCollisionAvoidanceParameters raycastParameters;

    #endregion
}
