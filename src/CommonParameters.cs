/*
 * Serializable shared vehicle settings: distance mode, vehicle mode (Go by default), vehicle size,
 * and nested speed limiter and respawn settings.
 */
using System;
using UnityEngine;

[Serializable]
public class CommonParameters
{
	#region Nested Types

	public enum Distance
	{
		Distance2D              = 0,
		Distance3D              = 1,
	}

	public enum VehicleMode
	{
		Off                     = 0,
		BrakesOn                = 1,
		RevsUp                  = 2,
		Go                      = 3,
	}

	#endregion

	#region Fields

	public Distance                 distance;
	public VehicleMode              vehicleMode             = VehicleMode.Go;
	public Vector3                  vehicleSize             = new Vector3(1.7f, 1.4f, 4.25f);
	/// <summary>
	/// Hidden in the Inspector but still serialized as a public field, so its value is kept without
	/// being editable there.
	/// </summary>
	[HideInInspector]
	public bool                     flyingVehicle;
	public SpeedLimiterParameters   speedLimiter;
	public RespawnParameters        respawn;

	#endregion
}
