/*
 * Tests the racing AI by placing cars on the racing line with CarAt and advancing them one step at
 * a time with InputAt at a chosen speed and slip angle. Each test then checks the returned
 * throttle, brake and steering, or the AI's progress, respawn and drift state. Measure wraps that
 * pattern for a single car and destroys the car afterwards, which takes it out of the scene list
 * that later scene searches read. StepsTillRespawn detects a respawn from the car's height. Other
 * tests check the gizmo and debug lines that Draw and the rays leave, the RacingLineNode border
 * and wall geometry, and the command-line and type-lookup helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests : SceneTest
{
	/// <summary>
	/// Tests divide metres by this length to get the lap fractions that trackPercentage, CarAt and
	/// GetNode use.
	/// </summary>
	static float Length(Car car) { return car.ai.racingLine.trackLength; }

	/// <summary>
	/// The last input of a car alone at p, set up as given, with no smoothing unless set, after
	/// steps at speed; the car is destroyed after.
	/// </summary>
	static ProRacingAI.InputParameters Measure(Action<Car> setUp, float speed, float slipAngle = 0f, int steps = 1, float p = 0.1f)
	{
		Car car = CarAt(p);
		car.ai.aiParameters.traits.smoothOutput = false;
		// setUp runs after smoothing is switched off, so a setUp that changes smoothOutput wins.
		// It also runs before the first step, so obstacles, parameters and Init calls apply from
		// the start.
		setUp(car);
		// Stays null, and is returned as null, when steps is 0.
		ProRacingAI.InputParameters input = null;
		for (int i = 0; i < steps; i++)
		{
			input = InputAt(car, speed, slipAngle);
		}
		UnityEngine.Object.Destroy(car.gameObject);
		return input;
	}

	/// <summary>
	/// Steps the car at rest until it respawns, which lifts it by the respawn height; -1 if it does
	/// not.
	/// </summary>
	static int StepsTillRespawn(Car car, int steps)
	{
		// Counting starts at 1, so the result is the number of steps taken, including the one that
		// respawned.
		for (int i = 1; i <= steps; i++)
		{
			InputAt(car, 0f);
			// At rest the car stays at y = 0. After Respawn, TeleportRespawnAndRestartPlaceTheCar
			// shows y = 1, so 0.5 separates the two cases.
			if (car.transform.position.y > 0.5f)
			{
				return i;
			}
		}
		return -1;
	}

	[Fact]
	public void TrackProgressFollowsTheCarAndGuardsAgainstShortcuts()
	{
		Car car = CarAt(0.1f, 0.25f);
		InputAt(car, 20f);
		float start = car.ai.trackPercentage;
		for (int i = 0; i < 9; i++)
		{
			InputAt(car, 20f);
		}
		float before = car.ai.trackPercentage;
		InputAt(car, 20f);
		// Each step at 20 m/s adds 20·dt metres, so ten steps after start add 200·dt metres.
		// Dividing by the track length turns that into a lap fraction, checked to 2 digits.
		Assert.Equal(start + 10f * 20f * dt / Length(car), car.ai.trackPercentage, 2);
		Assert.Equal(20f, car.ai.speed, 3);
		// The car runs about 3 m from the racing line. Moving it 4 m further left below brings it
		// to the 7 m named there.
		Assert.InRange(car.ai.racingLineDistance, 2.9f, 3.3f);
		Assert.False(car.ai.isOutOfTrack);

		// A jump of half a lap is taken as a shortcut unless shortcuts are allowed.
		Vector3 far = car.ai.racingLine.GetNode(0.6f).position;
		// Without allowShortcuts the far position is not taken. The result is the progress one 20
		// m/s step after before, not the 0.6 where far lies.
		Assert.Equal(before + 20f * dt / Length(car), car.ai.CalculateTrackPercentage(far, Vector3.forward * 20f, dt), 5);
		car.ai.commonParameters.respawn.allowShortcuts = true;
		// With shortcuts allowed, the same call returns the far node's own place on the lap.
		Assert.Equal(0.6f, car.ai.CalculateTrackPercentage(far, Vector3.forward * 20f, dt), 2);

		// 7 m left of the line: past the 6 m border, inside the 9 m wall.
		car.transform.position += car.transform.rotation * Vector3.left * 4f;
		// One step at rest makes the AI measure the car's new place before isOutOfTrack is read.
		InputAt(car, 0f);
		Assert.True(car.ai.isOutOfTrack);
	}

	[Fact]
	public void TeleportRespawnAndRestartPlaceTheCar()
	{
		Car car = CarAt(0.1f);
		Rigidbody body = car.GetComponent<Rigidbody>();
		car.ai.Teleport(new Vector3(1f, 0f, 2f), Quaternion.Euler(0f, 90f, 0f), new Vector3(3f, 0f, 0f), Vector3.up);
		// A yaw of 90° turns forward (0,0,1) into right (1,0,0). Teleport's third and fourth
		// arguments land on velocity and angularVelocity.
		Assert.True(body.position == new Vector3(1f, 0f, 2f) && car.transform.forward == Vector3.right);
		Assert.True(body.velocity == new Vector3(3f, 0f, 0f) && body.angularVelocity == Vector3.up);
		// No step has run yet, so progress still reads -1. The Respawn below takes that as having
		// no progress.
		Assert.Equal(-1f, car.ai.trackPercentage);
		// With no progress yet, the car goes to the nearest node, lifted and facing along the line.
		car.ai.Respawn();
		// x stays 0 and y is the respawn lift of 1. z is only bounded, because it is the nearest
		// node's z.
		Assert.Equal(new[] { 0f, 1f }, new[] { body.position.x, body.position.y });
		Assert.InRange(body.position.z, 1.4f, 2.6f);
		Assert.True(car.transform.forward == Vector3.forward && body.velocity == Vector3.zero);
		InputAt(car, 10f);
		InputAt(car, 10f);
		float progress = car.ai.trackPercentage;
		// The car is moved far off the track, so only the recorded progress, not the nearest node,
		// can explain where Respawn puts it.
		car.transform.position = new Vector3(50f, 0f, 50f);
		car.ai.Respawn();
		Assert.Equal(car.ai.racingLine.GetNode(progress).position.z, body.position.z, 1);
		car.ai.Restart();
		// Restart puts the body at the origin facing +z, whatever the progress.
		Assert.True(body.position == Vector3.zero && car.transform.forward == Vector3.forward);
	}

	[Fact]
	public void AutomaticRespawnsNeedTheirSwitchAndStuckAndWrongWayWaitTheirTime()
	{
		Car stuck = CarAt(0.1f);
		// With the respawn switches at their values here, a car at rest for 200 steps is never
		// lifted.
		Assert.Equal(-1, StepsTillRespawn(stuck, 200));
		stuck.ai.commonParameters.respawn.respawnOnStuck = true;
		// The wrong-way case below takes 50 steps for 1 s, so dt is 0.02 s, and 150 steps is about
		// 3 s at rest. The range allows a step or two of detection lag.
		Assert.InRange(StepsTillRespawn(stuck, 200), 150, 152);
		UnityEngine.Object.Destroy(stuck.gameObject);

		Car wrongWay = CarAt(0.1f, 0.3f);
		// A yaw of 180° about world up turns the car to face against the line.
		wrongWay.transform.rotation = Quaternion.Euler(0f, 180f, 0f) * wrongWay.transform.rotation;
		Assert.Equal(-1, StepsTillRespawn(wrongWay, 200));
		wrongWay.ai.commonParameters.respawn.respawnOnWrongWay = true;
		wrongWay.ai.commonParameters.respawn.timeWrongWayTillRespawn = 1f;
		Assert.InRange(StepsTillRespawn(wrongWay, 200), 50, 52);
		// After the respawn the car faces along the line again, which is +z here.
		Assert.True(wrongWay.transform.forward == Vector3.forward);
		UnityEngine.Object.Destroy(wrongWay.gameObject);

		Car outside = CarAt(0.1f);
		outside.transform.position += outside.transform.right * 10f;
		Assert.Equal(-1, StepsTillRespawn(outside, 5));
		outside.ai.commonParameters.respawn.respawnOutOfLimits = true;
		// Once respawnOutOfLimits is on, the respawn comes on the very first step, with no waiting
		// time.
		Assert.Equal(1, StepsTillRespawn(outside, 5));
	}

	[Fact]
	public void DistanceAvoidanceMovesAsideForACarAheadOnTheSameLine()
	{
		Car car = CarAt(0.05f);
		car.ai.aiParameters.traits.smoothOutput = false;
		for (int i = 0; i < 50; i++)
		{
			// Alone on the line, steering stays within ±0.01 while 50 steps at 10 m/s carry the
			// car forward.
			Assert.InRange(InputAt(car, 10f).steering, -0.01f, 0.01f);
		}
		// The second car is put 10 m ahead of car's current progress by turning metres into a lap
		// fraction.
		Car ahead = CarAt(car.ai.trackPercentage + 10f / Length(car), 0.5f, "Ahead");
		ProRacingAI.InputParameters input = null;
		for (int i = 0; i < 50; i++)
		{
			input = InputAt(car, 10f, 0f, ahead);
		}
		Assert.True(Mathf.Abs(input.steering) > 0.05f);
	}

	[Fact]
	public void AvoidanceMethodsReactToTaggedObstaclesAndToRaycastLayers()
	{
		// One run places a 6 × 2 × 2 m box tagged Obstacle 15 m ahead on the given layer, selects
		// the given avoidance method and takes 25 steps at 8 m/s. Measure destroys only the car,
		// so the box is found by its tag and destroyed here.
		Func<CollisionAvoidanceParameters.AvoidanceMethod, int, ProRacingAI.InputParameters> run = (method, layer) =>
		{
			ProRacingAI.InputParameters input = Measure(car =>
			{
				GameObject obstacle = new GameObject("Obstacle");
				obstacle.tag = "Obstacle";
				obstacle.layer = layer;
				obstacle.AddComponent<BoxCollider>().size = new Vector3(6f, 2f, 2f);
				obstacle.transform.position = car.ai.racingLine.GetNode(0.1f + 15f / car.ai.racingLine.trackLength).position;
				car.ai.aiParameters.collisionAvoidance.method = method;
				car.ai.aiParameters.collisionAvoidance.distanceParameters.obstaclesTag = "Obstacle";
				// These are layer masks. A box on layer 8 falls under the obstacle layers and one
				// on layer 9 under the vehicle layers.
				car.ai.aiParameters.collisionAvoidance.raycastParameters.otherObstaclesLayers = 1 << 8;
				// A car ahead on the vehicles' layer is met with the front vehicles' reaction, here none.
				car.ai.aiParameters.collisionAvoidance.raycastParameters.otherVehiclesLayers = 1 << 9;
				car.ai.aiParameters.collisionAvoidance.raycastParameters.frontVehicles = new RaycastCollisionAvoidanceBehaviour(4f, 25f, 0f, 0f, 0f, 0f, 0f, 0f);
				car.ai.Init(car.GetComponent<Rigidbody>());
			}, 8f, 0f, 25);
			UnityEngine.Object.Destroy(GameObject.FindGameObjectsWithTag("Obstacle")[0]);
			return input;
		};
		ProRacingAI.InputParameters none = run(CollisionAvoidanceParameters.AvoidanceMethod.None, 8);
		// Neither None nor Distances leaves any debug line. Only the raycast runs add lines, a red
		// one among them.
		Assert.Empty(Debug.lines);
		ProRacingAI.InputParameters distances = run(CollisionAvoidanceParameters.AvoidanceMethod.Distances, 8);
		Assert.Empty(Debug.lines);
		ProRacingAI.InputParameters raycasts = run(CollisionAvoidanceParameters.AvoidanceMethod.Raycasts, 8);
		Assert.Contains(Debug.lines, l => l.color.Equals(Color.red));
		ProRacingAI.InputParameters both = run(CollisionAvoidanceParameters.AvoidanceMethod.Both, 8);
		Assert.Equal(new[] { 1f, 0f }, new[] { none.throttle, none.brake });
		Assert.InRange(none.steering, -0.01f, 0.01f);
		// The distance method steers aside; the rays ease off.
		Assert.True(Mathf.Abs(distances.steering) > 0.03f);
		// The rays ease off the throttle and add some brake without steering, which is the
		// opposite of the distance method.
		Assert.InRange(raycasts.throttle, 0.5f, 0.99f);
		Assert.InRange(raycasts.brake, 0.01f, 0.5f);
		Assert.InRange(raycasts.steering, -0.01f, 0.01f);
		Assert.True(Mathf.Abs(both.steering) > 0.03f && both.throttle < 1f);
		// Cleared so that the red line checked next can only come from the vehicle-layer run.
		Debug.lines.Clear();
		ProRacingAI.InputParameters vehicle = run(CollisionAvoidanceParameters.AvoidanceMethod.Raycasts, 9);
		Assert.Contains(Debug.lines, l => l.color.Equals(Color.red));
		// On the vehicles' layer the rays still draw a red line, yet throttle and brake match the
		// None run.
		Assert.Equal(new[] { 1f, 0f }, new[] { vehicle.throttle, vehicle.brake });
	}

	[Fact]
	public void VehicleModesOtherThanGoZeroTheInputs()
	{
		// In the default mode the car at 5 m/s gets full throttle, so the zeros below come from
		// the mode.
		Assert.Equal(1f, Measure(car => {}, 5f).throttle);
		foreach (CommonParameters.VehicleMode mode in new[] { CommonParameters.VehicleMode.Off, CommonParameters.VehicleMode.BrakesOn, CommonParameters.VehicleMode.RevsUp })
		{
			// A 30° slip angle would otherwise produce drift inputs, so zero steering shows that
			// the mode overrides them too.
			ProRacingAI.InputParameters input = Measure(car => car.ai.commonParameters.vehicleMode = mode, 5f, 30f);
			Assert.Equal(new[] { 0f, 0f, 0f }, new[] { input.throttle, input.brake, input.steering });
		}
	}

	[Fact]
	public void RaceStartTraitsHoldOnlyForTheirDuration()
	{
		Action<Car> cautiousStart = car =>
		{
			car.ai.aiParameters.raceStart.enabled = true;
			car.ai.aiParameters.raceStart.aggressiveness = -1f;
			car.ai.aiParameters.raceStart.duration = 0.2f;
		};
		// At 0.08 the straight's safe speed is 40 m/s, so 39 m/s with default traits keeps full
		// throttle.
		Assert.Equal(1f, Measure(car => {}, 39f, 0f, 1, 0.08f).throttle);
		// Race-start aggressiveness of -1 holds during the first 0.2 s and cuts the throttle.
		Assert.InRange(Measure(cautiousStart, 39f, 0f, 1, 0.08f).throttle, 0.4f, 0.7f);
		// Eleven steps of 0.02 s reach 0.22 s, past the 0.2 s duration, so full throttle returns.
		Assert.Equal(1f, Measure(cautiousStart, 39f, 0f, 11, 0.08f).throttle);
	}

	[Fact]
	public void DriftingCapsThrottleBrakesAndCounterSteers()
	{
		ProRacingAI.InputParameters grip = Measure(car => car.ai.aiParameters.driftingBehaviour.active = false, 10f, 30f);
		ProRacingAI.InputParameters drift = Measure(car => {}, 10f, 30f);
		// A separate car is kept alive to read driftingTime, since Measure destroys its own car.
		Car car = CarAt(0.1f);
		InputAt(car, 10f, 30f);
		InputAt(car, 10f, 30f);
		float driftingTime = car.ai.driftingTime;
		Assert.Equal(new[] { 1f, 0f }, new[] { grip.throttle, grip.brake });
		Assert.Equal(new[] { 0.5f, 0.5f }, new[] { drift.throttle, drift.brake });
		Assert.Equal(grip.steering + 0.5f, drift.steering, 3);
		// Two steps at 30° slip each add one dt of drifting time.
		Assert.Equal(2f * dt, driftingTime, 4);
		InputAt(car, 10f);
		// A single step with no slip angle resets the drifting time to zero.
		Assert.Equal(0f, car.ai.driftingTime);
	}

	[Fact]
	public void CrashRecoveryDrivesAsItsParametersSay()
	{
		Car car = CarAt(0.1f, 0.3f);
		car.ai.aiParameters.traits.smoothOutput = false;
		// Turned 180° about world up so that, at rest, the car faces against the line.
		car.transform.rotation = Quaternion.Euler(0f, 180f, 0f) * car.transform.rotation;
		CrashRecoveryParameters recovery = car.ai.aiParameters.crashRecovery;
		recovery.throttle = 0.25f;
		recovery.brake = 0.75f;
		recovery.steering = 0.5f;
		ProRacingAI.InputParameters input = InputAt(car, 0f);
		// Steering is checked by size only.
		Assert.Equal(new[] { 0.25f, 0.25f, 0.5f }, new[] { input.throttle, input.brake, Mathf.Abs(input.steering) });
	}

	[Fact]
	public void SmoothingBlendsEachInputTowardTheNewOne()
	{
		ProRacingAI.InputParameters raw = null, smooth = null;
		foreach (bool smoothing in new[] { false, true })
		{
			Car car = CarAt(0.08f);
			car.ai.aiParameters.traits.smoothOutput = smoothing;
			Assert.Equal(1f, InputAt(car, 30f).throttle);
			// 41.5 m/s is above the straight's 40 m/s safe speed, so the raw throttle falls
			// between the full and zero values.
			ProRacingAI.InputParameters input = InputAt(car, 41.5f);
			if (smoothing) smooth = input; else raw = input;
			UnityEngine.Object.Destroy(car.gameObject);
		}
		Assert.InRange(raw.throttle, 0.1f, 0.9f);
		// From the previous throttle of 1, smoothing moves two thirds of the way to the raw value.
		// For a raw throttle of 0.4, that gives 1 + 2/3·(0.4 − 1) = 0.6.
		Assert.Equal(1f + 2f / 3f * (raw.throttle - 1f), smooth.throttle, 3);
	}

	[Fact]
	public void DrawKeepsTheRacingLineDestinationAndCurrentNode()
	{
		Car car = CarAt(0.1f);
		InputAt(car, 10f);
		foreach (CommonParameters.Distance distance in new[] { CommonParameters.Distance.Distance2D, CommonParameters.Distance.Distance3D })
		{
			Gizmos.lines.Clear();
			car.ai.commonParameters.distance = distance;
			car.ai.Draw();
			List<DrawnLine> lines = Gizmos.lines;
			Assert.InRange(lines.Count(l => l.color.Equals(Color.cyan)), 500, 600);
			// Draw ends with two lines from the car: the red one to the destination and the blue
			// one to the current node.
			DrawnLine destination = lines[lines.Count - 2], current = lines[lines.Count - 1];
			Assert.True(destination.color.Equals(Color.red) && current.color.Equals(Color.blue));
			Assert.True(destination.start == car.transform.position && current.start == car.transform.position);
			Assert.InRange(Vector3.Distance(destination.start, destination.end), 10f, 25f);
			Assert.InRange(Vector3.Distance(current.start, current.end), 0f, 1f);
		}
	}

	[Fact]
	public void RacingLineNodeKeepsItsBordersAndWallsInOrder()
	{
		RacingLineNode node = new RacingLineNode(Vector3.zero, 10f, 10f, 15f, 15f, 0f, false);
		Assert.Equal(new[] { 20f, 30f, 100f }, new[] { node.trackWidth, node.distanceBetweenWalls, node.maxSpeed });
		Assert.True(node.leftBorderPosition == new Vector3(-10f, 0f, 0f) && node.rightWallPosition == new Vector3(15f, 0f, 0f));

		// Displacement 0.25 puts the node a quarter of the 20 m width from the left border: -10 +
		// 5 = -5. The borders then lie 5 and 15 m away and the walls 10 and 20 m away.
		RacingLineNode displaced = node.GetDisplacedNode(0.25f);
		Assert.True(displaced.position == new Vector3(-5f, 0f, 0f));
		Assert.Equal(new[] { 5f, 15f, 10f, 20f }, new[] { displaced.leftBorderDistance, displaced.rightBorderDistance, displaced.leftWallDistance, displaced.rightWallDistance });
		Assert.True(displaced.leftWallPosition == node.leftWallPosition && displaced.rightBorderPosition == node.rightBorderPosition);
		Assert.Equal(0.25f, displaced.GetNodeDisplacement());
		// Displacement beyond 1 is clamped, so 1.5 lands on the right border.
		Assert.True(node.GetDisplacedNode(1.5f).position == node.rightBorderPosition);
		Assert.True(displaced.GetCenteredNode().position == Vector3.zero);
		// Only the position across the track counts: (-5,3,8) gives 0.25, the same as (-5,0,0).
		Assert.Equal(new[] { 0f, 1f, 0.25f }, new[] { node.GetDisplacement(node.leftBorderPosition), node.GetDisplacement(node.rightBorderPosition), node.GetDisplacement(new Vector3(-5f, 3f, 8f)) });

		List<RacingLineNode> nodes = new List<RacingLineNode> { displaced };
		RacingLineNode.CenterNodes(nodes);
		// A null list is accepted without an exception.
		RacingLineNode.CenterNodes(null);
		Assert.True(nodes[0].position == Vector3.zero);

		node.leftBorderDistance = 20f;
		// A border set past the 15 m wall pushes the wall out to 22.
		Assert.Equal(22f, node.leftWallDistance, 4);
		node.leftBorderDistance = 0f;
		// A border distance of 0 is raised to 0.1.
		Assert.Equal(0.1f, node.leftBorderDistance);
		node.rightWallDistance = 5f;
		// A wall set inside the 10 m border ends at 11, and rightWallPosition follows it.
		Assert.Equal(11f, node.rightWallDistance, 4);
		Assert.True(node.rightWallPosition == new Vector3(11f, 0f, 0f));
	}

	[Fact]
	public void CommandLineReturnsStderrThenStdoutThenTheExitCodeAndTypesAreFoundByName()
	{
		// When the command writes to stderr, that output is returned instead of stdout.
		Assert.Equal("err\n", CommandLine.ExecuteCommandSync("echo out; echo err >&2"));
		Assert.Equal("out\n", CommandLine.ExecuteCommandSync("echo out; exit 3"));
		// With no output at all, the exit code comes back as text.
		Assert.Equal("3", CommandLine.ExecuteCommandSync("exit 3"));
		Assert.Same(typeof(Checkpoint), TypeExtensions.SearchType("Checkpoint"));
		Assert.Same(typeof(Car), TypeExtensions.SearchType("Car"));
		// With false as the second argument, SearchType finds no Car.
		Assert.Null(TypeExtensions.SearchType("Car", false));
		Assert.Null(TypeExtensions.SearchType("NoSuchType"));
	}
}
