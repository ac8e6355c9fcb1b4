/// <summary>
/// The respawn component that BaseRespawnCollider.Create adds.
/// </summary>
public class RespawnCollider : BaseRespawnCollider {}
