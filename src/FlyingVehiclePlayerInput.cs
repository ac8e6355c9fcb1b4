/*
 * Extends the wheeled input with a pitch axis and its own default key bindings. ReadAxis takes the
 * four wheeled values from the base class, then replaces the base's zero pitch with the pitch axis
 * value.
 */
using System;
using UnityEngine;

[Serializable]
public class FlyingVehiclePlayerInput : WheeledVehiclePlayerInput
{
    #region Fields

    public string pitchAxis = "Pitch";

    #endregion

    #region Methods

    protected override void ReadAxis(out float throttle, out float brake, out float steering, out float pitch, out float handbrake)
    {
        base.ReadAxis(out throttle, out brake, out steering, out pitch, out handbrake);

        // This has to come after the base call, because the base always writes pitch 0; the axis
        // value is clamped to -1..1.
        pitch = Mathf.Clamp(getAxis(pitchAxis), -1f, 1f);
    }

    protected override void SetAxis()
    {
        // Bindings are made only through the reflected delegates, so nothing is bound under the
        // Input.GetAxis fallback. An axis that is already defined is left alone, and a key that is
        // already defined keeps its buttons.
        if (getAxis != null && setKey != null && setAxis != null)
        {
            if (isKeyDefined != null && isAxisDefined != null && !isAxisDefined(throttleAxis))
            {
                if (!isKeyDefined("ThrottleKey"))
                {
                    // These key names are the same ones the wheeled class uses, so whichever class
                    // defines a key first sets its buttons for as long as isKeyDefined reports it
                    // defined.
                    setKey("ThrottleKey", "LeftAlt", "Space");
                }
                setAxis(throttleAxis, null, "ThrottleKey");
            }

            if (isKeyDefined != null && isAxisDefined != null && !isAxisDefined(brakeAxis))
            {
                if (!isKeyDefined("BrakeKey"))
                {
                    setKey("BrakeKey", "LeftControl", "LeftShift");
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
                setAxis(steeringAxis, "LeftKey", "RightKey");
            }

            if (isKeyDefined != null && isAxisDefined != null && !isAxisDefined(pitchAxis))
            {
                if (!isKeyDefined("UpKey"))
                {
                    setKey("UpKey", "UpArrow", "W");
                }
                if (!isKeyDefined("DownKey"))
                {
                    setKey("DownKey", "DownArrow", "S");
                }
                // UpKey fills the slot that setAxis names negativeButton, and DownKey fills
                // positiveButton.
                setAxis(pitchAxis, "UpKey", "DownKey");
            }

            if (isKeyDefined != null && isAxisDefined != null && !isAxisDefined(handbrakeAxis))
            {
                if (!isKeyDefined("HandbrakeKey"))
                {
                    setKey("HandbrakeKey", "RightAlt", "RightControl");
                }
                setAxis(handbrakeAxis, null, "HandbrakeKey");
            }
        }
    }

    #endregion
}
