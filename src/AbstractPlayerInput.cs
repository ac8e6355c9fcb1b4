/*
 * Base for input sources that report throttle, brake, steering, pitch and handbrake through out
 * parameters.
 */
using System;

[Serializable]
public abstract class AbstractPlayerInput
{
	#region Public Methods

	public abstract void GetPlayerInput(out float throttle, out float brake, out float steering, out float pitch, out float handbrake);

	#endregion
}
