using System.Threading;
using UnityEngine;
using Xunit;

public class FaultTests : SceneTest
{
	/// <summary>
	/// On the start straight, with no braking allowance, the safe speed is the 40 m/s of the nodes
	/// ahead.
	/// </summary>
	static Car CarOnTheStraight()
	{
		Car car = CarAt(0.08f);
		car.ai.aiParameters.traits.aggressiveness = -1f;
		car.ai.aiParameters.traits.smoothOutput = false;
		return car;
	}

	[Fact]
	public void DriveEasesOffBelowAndBrakesInTheBandsAroundTheSafeSpeed()
	{
		Car car = CarOnTheStraight();
		ProRacingAI.InputParameters input = InputAt(car, 0.95f * 40f);
		Assert.Equal(2f / 3f, input.throttle, 3);
		Assert.Equal(0f, input.brake);
		Object.Destroy(car.gameObject);
		input = InputAt(CarOnTheStraight(), 1.07f * 40f);
		Assert.Equal(0f, input.throttle);
		Assert.Equal(0.4f, input.brake, 3);
	}

	[Fact]
	public void CommandLineGivesBashTheWholeCommandAndReadsLargeOutput()
	{
		Assert.Equal("a b\n", CommandLine.ExecuteCommandSync("echo a b"));
		Assert.Equal("it's\n", CommandLine.ExecuteCommandSync("echo \"it's\""));
		Assert.EndsWith("\n100000\n", CommandLine.ExecuteCommandSync("seq 1 100000"));
		string result = null;
		ManualResetEventSlim done = new ManualResetEventSlim();
		CommandLine.ExecuteCommandAsync("echo 'a  b'", r => { result = r; done.Set(); });
		Assert.True(done.Wait(10000));
		Assert.Equal("a  b\n", result);
	}

	[Fact]
	public void SpeedAfterATeleportIsTheCarsOwn()
	{
		Car car = CarAt(0.1f);
		InputAt(car, 20f);
		RacingLineNode far = car.ai.racingLine.GetNode(0.6f);
		car.ai.Teleport(far.position, far.rotation);
		InputAt(car, 0f);
		Assert.Equal(0f, car.ai.speed, 3);
		car.ai.Respawn();
		InputAt(car, 3f);
		Assert.Equal(3f, car.ai.speed, 3);
	}
}
