/*
 * Reads throttle, brake, steering and handbrake from four configurable axis names. When the
 * reflected binding delegates exist, it creates default key bindings for any of those axes that
 * are not yet defined.
 */
using System;
using UnityEngine;

[Serializable]
public class WheeledVehiclePlayerInput : AxisPlayerInput
{
	#region Fields

	public string                       throttleAxis            = "Throttle";
	public string                       brakeAxis               = "Brake";
	public string                       steeringAxis            = "Steering";
	public string                       handbrakeAxis           = "Handbrake";

	#endregion

	#region Methods
	
	protected override void ReadAxis(out float throttle, out float brake, out float steering, out float pitch, out float handbrake)
    {
		// Throttle, brake and handbrake are clamped to 0..1 and steering to -1..1, so a raw -0.5
		// on the brake axis gives 0. Pitch is always 0 here, and the flying subclass overwrites
		// it.
		throttle	= Mathf.Clamp(getAxis(throttleAxis), 0f, 1f);
		brake		= Mathf.Clamp(getAxis(brakeAxis), 0f, 1f);
		steering	= Mathf.Clamp(getAxis(steeringAxis), -1f, 1f);
		handbrake	= Mathf.Clamp(getAxis(handbrakeAxis), 0f, 1f);
		pitch		= 0f;
	}
	
	protected override void SetAxis()
    {
        // An axis is bound only if it is not yet defined, and a key is set only if it is not yet
        // defined, so existing bindings survive. If getAxis, setKey or setAxis is missing, nothing
        // is bound.
        if (getAxis != null && setKey != null && setAxis != null)
        {
            if (isKeyDefined != null && isAxisDefined != null && !isAxisDefined(throttleAxis))
            {
                if (!isKeyDefined("ThrottleKey"))
                {
                    setKey("ThrottleKey", "UpArrow", "W");
                }
                setAxis(throttleAxis, null, "ThrottleKey");
            }

            if (isKeyDefined != null && isAxisDefined != null && !isAxisDefined(brakeAxis))
            {
                if (!isKeyDefined("BrakeKey"))
                {
                    setKey("BrakeKey", "DownArrow", "S");
                }
                setAxis(brakeAxis, null, "BrakeKey");
            }

            if (isKeyDefined != null && isAxisDefined != null && !isAxisDefined(steeringAxis))
            {
                if (!isKeyDefined("LeftKey"))
                {
                    setKey("LeftKey", "LeftArrow", "A");
                }
                if (!isKeyDefined("RightKey"))
                {
                    setKey("RightKey", "RightArrow", "D");
                }
                // LeftKey fills the slot that setAxis names negativeButton, and RightKey fills
                // positiveButton; the other axes pass null there and use a single key.
                setAxis(steeringAxis, "LeftKey", "RightKey");
            }

            if (isKeyDefined != null && isAxisDefined != null && !isAxisDefined(handbrakeAxis))
            {
                if (!isKeyDefined("HandbrakeKey"))
                {
                    setKey("HandbrakeKey", "LeftAlt", "Space");
                }
                setAxis(handbrakeAxis, null, "HandbrakeKey");
            }
        }
    }

	#endregion
}
