/*
 * Turns device tilt and on-screen touch buttons into the five input values, and sets each button's
 * alpha to show whether it is held. It has the same method signature as the axis inputs but does
 * not derive from AbstractPlayerInput.
 */
using System;
using UnityEngine;

[Serializable]
public class MobilePlayerInput
{
    #region Fields

    public GUITexture	throttleButton;
	public GUITexture	brakeButton;
	public GUITexture handbrakeButton;
	public float        alphaButtonDown         = 0.2f;
	public float        alphaButtonReleased     = 0.3f;
	public float        steeringSensibility     = 1f;
	public float        pitchSensibility        = 1f;

	#endregion

	#region Methods

	/// <summary>
	/// Method to return the player inputs: throttle, brake, steering, pitch, handbrake
	/// </summary>
	public void GetPlayerInput(out float throttle, out float brake, out float steering, out float pitch, out float handbrake)
	{
		// Tilt is scaled and clamped: with sensitivity 1, an acceleration.y of -0.4 gives steering
		// 0.4, and an acceleration.z of 1.3 gives pitch 1.
		pitch		= Mathf.Clamp(pitchSensibility * Input.acceleration.z, -1f, 1f);
		steering	= Mathf.Clamp(-steeringSensibility * Input.acceleration.y, -1f, 1f);
		
		throttle	= 0f;
		brake		= 0f;
		handbrake	= 0f;
		int count	= Input.touchCount;
		
		for (var i = 0; i < count; i++)
		{
			var touch = Input.GetTouch(i);
			
			// Any touch that is not in its Ended phase and lies over a button presses that button,
			// so several fingers can hold throttle, brake and handbrake at once. A button that is
			// missing leaves its value at 0.
			if (touch.phase != TouchPhase.Ended  &&  throttleButton != null  &&  throttleButton.HitTest(touch.position))
			{
				throttle = 1f;
				var color = throttleButton.color;
				color.a = alphaButtonDown;
				throttleButton.color = color;
			}
			
			if (touch.phase != TouchPhase.Ended  &&  brakeButton != null  &&  brakeButton.HitTest(touch.position))
			{
				brake = 1f;
				var color = brakeButton.color;
				color.a = alphaButtonDown;
				brakeButton.color = color;
			}
			
			if (touch.phase != TouchPhase.Ended  &&  handbrakeButton != null  &&  handbrakeButton.HitTest(touch.position))
			{
				handbrake = 1f;
				var color = handbrakeButton.color;
				color.a = alphaButtonDown;
				handbrakeButton.color = color;
			}
		}
		
		// Values here are only 0 or 1, so a value below epsilon means no touch pressed this button
		// during the call, and its alpha goes back to the released level.
		if (throttleButton != null  &&  throttle < float.Epsilon)
		{
			var color = throttleButton.color;
			color.a = alphaButtonReleased;
			throttleButton.color = color;
		}
		
		if (brakeButton != null  &&  brake < float.Epsilon)
		{
			var color = brakeButton.color;
			color.a = alphaButtonReleased;
			brakeButton.color = color;
		}
		
		if (handbrakeButton != null  &&  handbrake < float.Epsilon)
		{
			var color = handbrakeButton.color;
			color.a = alphaButtonReleased;
			handbrakeButton.color = color;
		}
	}

	#endregion
}
