/*
 * Mutable data holder for a vehicle's pose and directions, the nearby track node, the distances to
 * and positions of borders and walls, and the velocity. All fields are public and set from
 * outside; only currentSpeed is computed.
 */
using UnityEngine;

public class VehicleInformation
{
	#region Fields

	public Vector3      vehiclePosition;
	public Quaternion   vehicleRotation;
	public Vector3      targetDirection;
	public Vector3      forwardDirection;
	public Vector3      rightDirection;
	public Vector3      upwardDirection;

	public Vector3      currentNodeForward;
	public Vector3      currentNodeUpVector;
	public Vector3      currentNodeDirection;

	public float        steeringAngle;
	public float        pitchAngle;

	public float        currentNodeAngle;
	public float        currentNodeDistance;

	public float        dt;

	public float        leftWallDistance;
	public float        rightWallDistance;
	public float        leftBorderDistance;
	public float        rightBorderDistance;

	public float        destinationMaxSpeed;

	public float        banking;

	public Quaternion   currentNodeRotation;
	public Vector3      currentNodePosition;
	public Vector3      destinationPosition;
	public Vector3      leftBorderPosition;
	public Vector3      rightBorderPosition;
	public Vector3      leftWallPosition;
	public Vector3      rightWallPosition;
	public Vector3      leftBorderDirection;
	public Vector3      rightBorderDirection;
	public Vector3      leftWallDirection;
	public Vector3      rightWallDirection;

	public Vector3      velocity;

	#endregion

	#region Properties

	/// <summary>
	/// Recomputed on every read as the length of the velocity, so it is never negative; a velocity
	/// of (3, 0, 4) gives 5.
	/// </summary>
	public float currentSpeed
	{
		get { return velocity.magnitude; }
	}

	#endregion
}
