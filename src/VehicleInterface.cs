using UnityEngine;

/// <summary>
/// Implemented by the game's own vehicle script, which holds the vehicle's ProRacingAI.
/// </summary>
public interface VehicleInterface
{
	ProRacingAI GetProRacingAI();
	GameObject GetGameObject();
}
