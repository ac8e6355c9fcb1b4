/*
 * Serializable holder for the flying, wheeled and mobile player input settings.
 */
using System;

[Serializable]
public class PlayerParameters
{
	#region Fields

	public FlyingVehiclePlayerInput flyingVehicle;
	public WheeledVehiclePlayerInput wheeledVehicle;
	public MobilePlayerInput mobileDevices;

	#endregion
}
