// The example: plays Unity's and the game's part around the project's code. It loads a track,
// sets up the checkpoints and a listener, makes three AI cars and runs fixed steps until the race
// ends.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's own vehicle script: holds the car's ProRacingAI and applies its input to the
/// Rigidbody through a simple car model.
/// </summary>
public class Car : MonoBehaviour, VehicleInterface
{
	public ProRacingAI ai;
	public float acceleration = 6f;
	public float braking = 10f;
	public float topSpeed = 45f;
	public float reverseSpeed = 5f;
	public float maxSteeringAngle = 30f;
	public float wheelBase = 2.6f;
	public float grip = 1.1f;

	public ProRacingAI GetProRacingAI() { return ai; }
	public GameObject GetGameObject() { return gameObject; }

	/// <summary>
	/// A car as a game makes one: a body with a collider, this script and its AI, driving the racing
	/// line files given.
	/// </summary>
	public static Car Create(string name, Vector3 position, Quaternion rotation, params TextAsset[] racingLineFiles)
	{
		GameObject body = new GameObject(name);
		body.transform.position = position;
		body.transform.rotation = rotation;
		Rigidbody rigidbody = body.AddComponent<Rigidbody>();
		body.AddComponent<BoxCollider>().size = new Vector3(1.7f, 1.4f, 4.25f);
		Car car = body.AddComponent<Car>();
		car.ai.racingLineFiles = racingLineFiles;
		car.ai.Init(rigidbody);
		return car;
	}

	/// <summary>
	/// One fixed step: the AI's input turns into speed along the heading and a yaw rate that the
	/// tyres' grip limits.
	/// </summary>
	public ProRacingAI.InputParameters FixedStep(float dt)
	{
		ProRacingAI.InputParameters input = new ProRacingAI.InputParameters();
		ai.GetInput(input);
		Rigidbody body = GetComponent<Rigidbody>();
		float speed = Vector3.Dot(body.velocity, transform.forward);
		speed = Mathf.Clamp(speed + (input.throttle * acceleration - input.brake * braking) * dt, -reverseSpeed, topSpeed);
		float yawRate = speed * (float)Math.Tan(input.steering * maxSteeringAngle * Mathf.Deg2Rad) / wheelBase;
		float maxYawRate = grip * Physics.gravity.magnitude / Mathf.Max(Mathf.Abs(speed), 0.1f);
		yawRate = Mathf.Clamp(yawRate, -maxYawRate, maxYawRate);
		transform.rotation = Quaternion.Euler(0f, yawRate * dt * Mathf.Rad2Deg, 0f) * transform.rotation;
		body.velocity = transform.forward * speed;
		return input;
	}
}

/// <summary>
/// Receives the race events that the checkpoint manager sends and prints each as it arrives.
/// </summary>
public class RaceListener : MonoBehaviour
{
	public bool raceEnded;

	static string Name(VehicleInterface vehicle) { return vehicle.GetGameObject().name; }

	void Print(string text) { Console.WriteLine("{0,7:F2}s  {1}", Time.fixedTime, text); }

	void OnRaceStart(RaceStartEvent e) { Print(Name(e.vehicle) + " starts"); }
	void OnCheckpointReached(CheckpointReachedEvent e) { Print(string.Format("{0} lap {1} checkpoint {2}: sector {3:F2}s{4}", Name(e.vehicle), e.lap, e.checkpoint, e.sectorTime, e.isAbsoluteBestSector ? " (best)" : "")); }
	void OnCheckpointMissed(CheckpointMissedEvent e) { Print(string.Format("{0} missed checkpoint {1}", Name(e.vehicle), e.expectedCheckpoint)); }
	void OnLapCompleted(LapCompletedEvent e) { Print(string.Format("{0} lap {1}: {2:F2}s{3}", Name(e.vehicle), e.lap, e.lapTime, e.isAbsoluteBestLap ? " (fastest lap)" : "")); }
	void OnRaceCompleted(RaceCompletedEvent e) { Print(string.Format("{0} finishes in {1:F2}s, fastest lap {2:F2}s", Name(e.vehicle), e.totalTime, e.fastestLap)); }

	void OnRaceEnd(RaceEndEvent e)
	{
		raceEnded = true;
		Print("Race over. Classification:");
		for (int i = 0; i < e.clasification.Length; i++)
		{
			Console.WriteLine("  {0}. {1}", i + 1, Name(e.clasification[i]));
		}
	}
}

public static class Program
{
	public const float FixedDeltaTime = 0.02f;

	public static void Main()
	{
		TextAsset track = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "track.json")));
		track.name = "Track";
		BaseRacingLine racingLine = BaseRacingLine.FromJson(track.text, new GameObject("Track"));

		GameObject listenerObject = new GameObject("Race Listener");
		RaceListener listener = listenerObject.AddComponent<RaceListener>();
		BaseCheckpointManager manager = BaseCheckpointManager.instance;
		manager.laps = 2;
		manager.raceStartCallback = new EventCallback(listenerObject, "OnRaceStart");
		manager.checkpointReachedCallback = new EventCallback(listenerObject, "OnCheckpointReached");
		manager.checkpointMissedCallback = new EventCallback(listenerObject, "OnCheckpointMissed");
		manager.lapCompletedCallback = new EventCallback(listenerObject, "OnLapCompleted");
		manager.raceCompletedCallback = new EventCallback(listenerObject, "OnRaceCompleted");
		manager.raceEndCallback = new EventCallback(listenerObject, "OnRaceEnd");

		// The start/finish line and two checkpoints, each across the track and its walls.
		manager.checkpoints = new Collider[3];
		for (int i = 0; i < 3; i++)
		{
			RacingLineNode node = racingLine.GetNode(i / 3f);
			BaseCheckpoint checkpoint = BaseCheckpoint.Create(node.position, node.rotation, Vector3.zero, new Vector3(node.distanceBetweenWalls, 4f, 1f));
			manager.checkpoints[i] = checkpoint.GetComponent<Collider>();
		}

		// A grid behind the start line, staggered, with drivers of different traits.
		float[] speedTraits = { 1.1f, 1f, 0.9f };
		Car[] cars = new Car[3];
		for (int i = 0; i < cars.Length; i++)
		{
			RacingLineNode slot = racingLine.GetNode(-0.01f - 0.012f * i).GetDisplacedNode(i % 2 == 0 ? 0.35f : 0.65f);
			cars[i] = Car.Create("Car " + (i + 1), slot.position, slot.rotation, track);
			cars[i].ai.aiParameters.traits.speed = speedTraits[i];
			cars[i].ai.aiParameters.traits.aggressiveness = speedTraits[i];
		}

		while (!listener.raceEnded && Time.fixedTime < 600f)
		{
			Time.fixedTime += FixedDeltaTime;
			foreach (Car car in cars)
			{
				car.FixedStep(FixedDeltaTime);
			}
			Physics.Simulate(FixedDeltaTime);
		}
	}
}
