/*
 * Checks that a player-controlled vehicle reads throttle, brake, steering, pitch and handbrake
 * from named UnityEngine.Input axes, from touch buttons with device acceleration, or from cInput
 * key bindings. It also checks that these values still pass through the speed limiter and the
 * out-of-limits respawn. WithoutCInputFirst runs the "Without cInput" collection ahead of the
 * rest, so cInput is not yet loaded for the first class. The second class sets up cInput before
 * each test, and SceneTest.Dispose clears the static input state after each one.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Runs before any test loads cInput, so the axes come from UnityEngine.Input.
/// </summary>
[Collection("Without cInput")]
public class PlayerInputWithoutCInputTests : SceneTest
{
	/// <summary>
	/// Comparing one array shows all five values when a check fails; the order is throttle, brake,
	/// steering, pitch, handbrake.
	/// </summary>
	static void AssertInput(ProRacingAI.InputParameters input, float throttle, float brake, float steering, float pitch, float handbrake)
	{
		Assert.Equal(new[] { throttle, brake, steering, pitch, handbrake }, new[] { input.throttle, input.brake, input.steering, input.pitch, input.handbrake });
	}

	[Fact]
	public void PlayerVehicleReadsEachInputAndStillGoesThroughTheLimiterAndRespawn()
	{
		Assert.Null(TypeExtensions.SearchType("cInput"));
		Car car = CarAt(0.1f);
		ProRacingAI ai = car.ai;
		ai.vehicleType = ProRacingAI.VehicleType.PlayerControlledVehicle;
		Input.axes["Throttle"] = 0.75f;
		Input.axes["Brake"] = 0.25f;
		Input.axes["Steering"] = -0.5f;
		Input.axes["Handbrake"] = 1f;
		Input.axes["Pitch"] = 0.5f;
		// Pitch reads 0 even though its axis is 0.5; the value comes through only once
		// flyingVehicle is set.
		AssertInput(InputAt(car, 5f), 0.75f, 0.25f, -0.5f, 0f, 1f);
		ai.commonParameters.flyingVehicle = true;
		AssertInput(InputAt(car, 5f), 0.75f, 0.25f, -0.5f, 0.5f, 1f);
		// A throttle button switches reading to touch. The touch at (50, 50) lies inside the 100
		// by 100 inset, so throttle is 1 and brake and handbrake drop to 0, while the acceleration
		// (0, -0.5, 0.25) gives steering 0.5 and pitch 0.25.
		ai.playerParameters.mobileDevices.throttleButton = new GameObject("Throttle button").AddComponent<GUITexture>();
		ai.playerParameters.mobileDevices.throttleButton.pixelInset = new Rect(0f, 0f, 100f, 100f);
		Input.touches.Add(new Touch { position = new Vector2(50f, 50f), phase = TouchPhase.Began });
		Input.acceleration = new Vector3(0f, -0.5f, 0.25f);
		AssertInput(InputAt(car, 5f), 1f, 0f, 0.5f, 0.25f, 0f);

		// At speed 20 against maxSpeed 36 the limiter takes dt / 0.075 off throttle and adds the
		// same to brake; a dt of 0.015, for example, would give 0.8 and 0.2.
		ai.commonParameters.speedLimiter.active = true;
		ai.commonParameters.speedLimiter.maxSpeed = 36f;
		ProRacingAI.InputParameters limited = InputAt(car, 20f);
		Assert.Equal(1f - dt / 0.075f, limited.throttle, 4);
		Assert.Equal(dt / 0.075f, limited.brake, 4);

		// Twenty units to the right puts the car outside the limits. A step at speed 0 then puts
		// it back at height 1, within 2 of the racing-line node for its trackPercentage.
		ai.commonParameters.respawn.respawnOutOfLimits = true;
		car.transform.position += car.transform.right * 20f;
		InputAt(car, 0f);
		Assert.Equal(1f, car.transform.position.y, 3);
		Assert.InRange(Vector3.Distance(car.ai.racingLine.GetNode(car.ai.trackPercentage).position, car.transform.position), 0f, 2f);
	}

	[Fact]
	public void TouchedButtonsArePressedAndReleasedOnesShowTheirReleasedAlpha()
	{
		// A Stationary touch holds the button: throttle is 1 and its alpha 0.2, while the
		// untouched brake button shows 0.3. Ending the touch at the same point releases it, so
		// throttle returns to 0 and alpha to 0.3.
		MobilePlayerInput mobile = new MobilePlayerInput();
		mobile.throttleButton = new GameObject("Throttle button").AddComponent<GUITexture>();
		mobile.brakeButton = new GameObject("Brake button").AddComponent<GUITexture>();
		mobile.throttleButton.pixelInset = new Rect(0f, 0f, 100f, 100f);
		mobile.brakeButton.pixelInset = new Rect(200f, 0f, 100f, 100f);
		Input.touches.Add(new Touch { position = new Vector2(50f, 50f), phase = TouchPhase.Stationary });
		float throttle, brake, steering, pitch, handbrake;
		mobile.GetPlayerInput(out throttle, out brake, out steering, out pitch, out handbrake);
		Assert.Equal(new[] { 1f, 0f, 0.2f, 0.3f }, new[] { throttle, brake, mobile.throttleButton.color.a, mobile.brakeButton.color.a });
		Input.touches[0] = new Touch { position = new Vector2(50f, 50f), phase = TouchPhase.Ended };
		mobile.GetPlayerInput(out throttle, out brake, out steering, out pitch, out handbrake);
		Assert.Equal(new[] { 0f, 0.3f }, new[] { throttle, mobile.throttleButton.color.a });
	}
}

public class PlayerInputWithCInputTests : SceneTest
{
	/// <summary>
	/// Runs before each test. While the menu is shown every output is 0, as the last test asserts.
	/// ThrottleKey gets UpArrow, with W as its second key.
	/// </summary>
	public PlayerInputWithCInputTests()
	{
		cInput.ShowMenu(false);
		cInput.SetKey("ThrottleKey", "UpArrow", "W");
	}

	[Fact]
	public void KeysDriveThePlayerVehicleThroughCInput()
	{
		Car car = CarAt(0.1f);
		car.ai.vehicleType = ProRacingAI.VehicleType.PlayerControlledVehicle;
		// W gives throttle 1, LeftArrow gives steering -1 and Space gives handbrake 1.
		Input.keysDown.UnionWith(new[] { "W", "LeftArrow", "Space" });
		ProRacingAI.InputParameters input = InputAt(car, 5f);
		Assert.Equal(new[] { 1f, 0f, -1f, 0f, 1f }, new[] { input.throttle, input.brake, input.steering, input.pitch, input.handbrake });
		// Flying adds a pitch axis whose up key, W, is its negative side.
		car.ai.commonParameters.flyingVehicle = true;
		input = InputAt(car, 5f);
		Assert.Equal(new[] { 1f, 0f, -1f, -1f, 1f }, new[] { input.throttle, input.brake, input.steering, input.pitch, input.handbrake });
	}

	[Fact]
	public void BindingsAreMadeOnlyWhereUndefinedAndTheMenuZeroesEveryOutput()
	{
		WheeledVehiclePlayerInput wheeled = new WheeledVehiclePlayerInput();
		wheeled.throttleAxis = "Throttle (rules)";
		wheeled.brakeAxis = "Brake (rules)";
		wheeled.steeringAxis = "Steering (rules)";
		wheeled.handbrakeAxis = "Handbrake (rules)";
		// Binding T alone replaces UpArrow and W, so the held W gives no throttle below.
		cInput.SetKey("ThrottleKey", "T", null);
		cInput.SetKey("MyBrake", "B", null);
		// Brake (rules) already exists on MyBrake, so S leaves brake at 0 and only B drives it.
		cInput.SetAxis("Brake (rules)", null, "MyBrake");
		float throttle, brake, steering, pitch, handbrake;
		Input.keysDown.UnionWith(new[] { "W", "S", "D" });
		wheeled.GetPlayerInput(out throttle, out brake, out steering, out pitch, out handbrake);
		// The first read created the axes that cInput lacked.
		Assert.True(cInput.IsAxisDefined("Throttle (rules)") && cInput.IsAxisDefined("Handbrake (rules)"));
		Assert.Equal(new[] { 0f, 0f, 1f }, new[] { throttle, brake, steering });
		Input.keysDown.UnionWith(new[] { "T", "B" });
		wheeled.GetPlayerInput(out throttle, out brake, out steering, out pitch, out handbrake);
		Assert.Equal(new[] { 1f, 1f, 1f }, new[] { throttle, brake, steering });
		// With the menu open, all five outputs are 0 even though T, B and D are still held.
		cInput.ShowMenu(true);
		wheeled.GetPlayerInput(out throttle, out brake, out steering, out pitch, out handbrake);
		Assert.Equal(new[] { 0f, 0f, 0f, 0f, 0f }, new[] { throttle, brake, steering, pitch, handbrake });
	}
}
