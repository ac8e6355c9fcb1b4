using System.Threading;
using System.Threading.Tasks;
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

	/// <summary>
	/// How far aside of the car's line the destination lies after 2 s at 5 m/s with a tagged 1 m
	/// obstacle on the line that far ahead.
	/// </summary>
	static float SwerveForObstacle(float metresAhead)
	{
		Car car = CarAt(0.1f);
		GameObject obstacle = new GameObject("Obstacle");
		obstacle.tag = "Obstacle";
		obstacle.AddComponent<BoxCollider>().size = Vector3.one;
		obstacle.transform.position = car.ai.racingLine.GetNode(0.1f + metresAhead / car.ai.racingLine.trackLength).position;
		car.ai.aiParameters.collisionAvoidance.method = CollisionAvoidanceParameters.AvoidanceMethod.Distances;
		car.ai.aiParameters.collisionAvoidance.distanceParameters.obstaclesTag = "Obstacle";
		car.ai.aiParameters.collisionAvoidance.distanceParameters.overtakingSteeringOffset = 0f;
		car.ai.Init(car.GetComponent<Rigidbody>());
		for (int i = 0; i < 100; i++)
		{
			InputAt(car, 5f);
		}
		car.ai.Draw();
		DrawnLine destination = Gizmos.lines[Gizmos.lines.Count - 2];
		Object.Destroy(car.gameObject);
		Object.Destroy(obstacle);
		return Mathf.Abs(Vector3.Dot(destination.end - destination.start, car.transform.right));
	}

	[Fact]
	public void TaggedObstacleIsPassedByItsOwnPlaceAndByWidthsInTrackFractions()
	{
		// Half a lap away it is out of the window, shortcut guard or not.
		Assert.InRange(SwerveForObstacle(0.5f * 620f), 0f, 0.1f);
		// Ahead, the clearance is half the car's 1.7 m and the obstacle's 0.87 m extents.
		Assert.InRange(SwerveForObstacle(25f), 1.5f, 1.85f);
	}

	[Fact]
	public void RaycastsWithNoSweepAngleStillReturn()
	{
		Car car = CarAt(0.1f);
		car.ai.aiParameters.collisionAvoidance.method = CollisionAvoidanceParameters.AvoidanceMethod.Raycasts;
		car.ai.aiParameters.collisionAvoidance.raycastParameters.raycastSweepAngle = 0f;
		car.ai.aiParameters.collisionAvoidance.raycastParameters.raycastSweepTime = 0f;
		Assert.True(Task.Run(() => { InputAt(car, 5f); InputAt(car, 5f); }).Wait(5000));
	}
}
