using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The stand-in's scene, clock and input are static, like Unity's.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("WithoutCInputFirst", "ProRacingAI.Tests")]

/// <summary>
/// Runs the tests that read input without cInput before any test loads it, as a loaded assembly
/// stays loaded.
/// </summary>
public class WithoutCInputFirst : ITestCollectionOrderer
{
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
	{
		return collections.OrderBy(c => c.DisplayName == "Without cInput" ? 0 : 1).ToList();
	}
}

/// <summary>
/// Each test starts on an empty scene at time 0 and destroys what it made.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected const float dt = Program.FixedDeltaTime;
	protected static readonly string trackJson = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "track.json"));

	protected static TextAsset Track()
	{
		TextAsset track = new TextAsset(trackJson);
		track.name = "Track";
		return track;
	}

	/// <summary>
	/// A car as the example makes one, at rest at that lap fraction and displacement of the track.
	/// </summary>
	protected static Car CarAt(float trackPercentage, float displacement = 0.5f, string name = "Car")
	{
		Car car = Car.Create(name, Vector3.zero, Quaternion.identity, Track());
		RacingLineNode node = car.ai.racingLine.GetNode(trackPercentage).GetDisplacedNode(displacement);
		car.ai.Teleport(node.position, node.rotation);
		return car;
	}

	/// <summary>
	/// One fixed step of the AI with the car moved at speed, slipAngle degrees right of its heading;
	/// the other cars move along their headings at the same speed in the same step.
	/// </summary>
	protected static ProRacingAI.InputParameters InputAt(Car car, float speed, float slipAngle = 0f, params Car[] others)
	{
		Time.fixedTime += dt;
		ProRacingAI.InputParameters input = null;
		foreach (Car moved in new[] { car }.Concat(others))
		{
			moved.transform.position += Quaternion.Euler(0f, moved == car ? slipAngle : 0f, 0f) * moved.transform.forward * speed * dt;
			ProRacingAI.InputParameters read = new ProRacingAI.InputParameters();
			moved.ai.GetInput(read);
			input = input ?? read;
		}
		return input;
	}

	/// <summary>
	/// One fixed step as the example's loop runs it.
	/// </summary>
	protected static void Step(params Car[] cars)
	{
		Time.fixedTime += dt;
		foreach (Car car in cars)
		{
			car.FixedStep(dt);
		}
		Physics.Simulate(dt);
	}

	public void Dispose()
	{
		foreach (GameObject go in GameObject.scene.ToArray())
		{
			UnityEngine.Object.Destroy(go);
		}
		Time.fixedTime = 0f;
		Input.axes.Clear();
		Input.keysDown.Clear();
		Input.touches.Clear();
		Input.acceleration = Vector3.zero;
		Gizmos.lines.Clear();
		Debug.lines.Clear();
	}
}
