/*
 * Serializable respawn settings: four switches that are off by default, plus two wait times, a
 * maximum speed and a height offset with declared defaults.
 */
using System;

[Serializable]
public class RespawnParameters
{
	#region Fields

	public bool allowShortcuts;
    public bool respawnOutOfLimits;
    public bool respawnOnStuck;
    public bool respawnOnWrongWay;
    public float timeStuckTillRespawn  = 3f;
    public float timeWrongWayTillRespawn = 3f;
    public float maxRespawnSpeed        = 5f;
    public float respawnHeightOffset    = 1f;

	#endregion
}
