/// <summary>
/// The checkpoint component that BaseCheckpoint.Create adds.
/// </summary>
public class Checkpoint : BaseCheckpoint {}
