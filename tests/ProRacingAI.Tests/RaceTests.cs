/*
 * Checks the checkpoint race flow. Cars pass trigger boxes, the manager turns each crossing into
 * race events, and one EventCallback delivers every kind of event to a RaceRecorder. The recorder
 * flattens each event into a string, so a whole race is compared as one list in arrival order.
 * Pass stamps each crossing by setting Time.fixedTime, so every time in the events is a difference
 * of the times given to Pass. A last test moves a car into a respawn box.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Writes down each race event it receives, in a line that names its values.
/// </summary>
public class RaceRecorder : MonoBehaviour
{
	public List<string> events = new List<string>();

	static string Name(VehicleInterface vehicle) { return vehicle.GetGameObject().name; }

	void OnRaceEvent(object e)
	{
		// The vehicle is read by reflection from a public field named vehicle, so every event
		// except RaceEndEvent must have one.
		string line = e.GetType().Name + " " + (e is RaceEndEvent ? string.Join(" ", ((RaceEndEvent)e).clasification.Select(Name)) : Name((VehicleInterface)e.GetType().GetField("vehicle").GetValue(e)));
		if (e is CheckpointReachedEvent) { CheckpointReachedEvent r = (CheckpointReachedEvent)e; line += string.Format(" lap {0} cp {1} {2:F1}s {3} {4}", r.lap, r.checkpoint, r.sectorTime, r.isPersonalBestSector, r.isAbsoluteBestSector); }
		if (e is LapCompletedEvent) { LapCompletedEvent l = (LapCompletedEvent)e; line += string.Format(" lap {0} {1:F1}s {2} {3}", l.lap, l.lapTime, l.isPersonalBestLap, l.isAbsoluteBestLap); }
		// Passing cp[1] while cp[0] is due prints "0>1 got 2": the expected and reached numbers
		// run one above the cp indices.
		if (e is CheckpointMissedEvent) { CheckpointMissedEvent m = (CheckpointMissedEvent)e; line += string.Format(" lap {0} {1}>{2} got {3}", m.lap, m.previousCheckpoint, m.expectedCheckpoint, m.reachedCheckpoint); }
		if (e is RaceCompletedEvent) { RaceCompletedEvent c = (RaceCompletedEvent)e; line += string.Format(" {0:F1}s {1:F1}s", c.fastestLap, c.totalTime); }
		events.Add(line);
	}
}

public class RaceTests : SceneTest
{
	BaseCheckpointManager manager;
	RaceRecorder recorder;

	/// <summary>
	/// Three checkpoints 100 m apart along z, made by BaseCheckpoint.Create, and a recorder for every
	/// event.
	/// </summary>
	void SetUpRace(int laps)
	{
		recorder = new GameObject("Recorder").AddComponent<RaceRecorder>();
		manager = BaseCheckpointManager.instance;
		manager.laps = laps;
		// Index 0 is the start and finish. Laps complete on it, and the first crossing starts
		// timing without a reached event.
		manager.checkpoints = new Collider[3];
		for (int i = 0; i < 3; i++)
		{
			manager.checkpoints[i] = BaseCheckpoint.Create(new Vector3(0f, 0f, 100f * i), Quaternion.identity, Vector3.zero, new Vector3(20f, 4f, 1f)).GetComponent<Collider>();
		}
		EventCallback callback = new EventCallback(recorder.gameObject, "OnRaceEvent");
		manager.raceStartCallback = manager.checkpointReachedCallback = manager.checkpointMissedCallback = callback;
		manager.lapCompletedCallback = manager.raceCompletedCallback = manager.raceEndCallback = callback;
	}

	/// <summary>
	/// The car drives into the collider at that time, and out of it again.
	/// </summary>
	static void Pass(Car car, Component collider, float time)
	{
		// Simulate(0) fires the trigger without advancing time. Moving the car back to z -50,
		// outside every box, before the second call lets the exit register, so a later pass can
		// enter again.
		Time.fixedTime = time;
		car.transform.position = collider.transform.position;
		Physics.Simulate(0f);
		car.transform.position = new Vector3(0f, 0f, -50f);
		Physics.Simulate(0f);
	}

	/// <summary>
	/// A's first cp 1 sector is 11 - 1 = 10.0s. Its second cp 2 sector, 52 - 42 = 10, only equals
	/// its earlier 10 and is not a personal best. B finishes first with a 26 lap and a total of 60
	/// - 2 = 58, so the end event lists B then A.
	/// </summary>
	[Fact]
	public void TwoCarsRaceTwoLapsAndEveryEventArrivesInOrder()
	{
		SetUpRace(2);
		Car a = Car.Create("A", new Vector3(0f, 0f, -50f), Quaternion.identity);
		Car b = Car.Create("B", new Vector3(0f, 0f, -50f), Quaternion.identity);
		Collider[] cp = manager.checkpoints;
		Pass(a, cp[0], 1f); Pass(b, cp[0], 2f);
		Pass(a, cp[1], 11f); Pass(b, cp[1], 14f);
		Pass(a, cp[2], 21f); Pass(b, cp[2], 23f);
		Pass(a, cp[0], 31f); Pass(b, cp[0], 34f);
		Pass(a, cp[1], 42f); Pass(b, cp[1], 43f);
		Pass(b, cp[2], 51f); Pass(a, cp[2], 52f);
		Pass(b, cp[0], 60f); Pass(a, cp[0], 61f);
		Assert.Equal(new[] {
			"RaceStartEvent A", "RaceStartEvent B",
			"CheckpointReachedEvent A lap 1 cp 1 10.0s True True", "CheckpointReachedEvent B lap 1 cp 1 12.0s True False",
			"CheckpointReachedEvent A lap 1 cp 2 10.0s True True", "CheckpointReachedEvent B lap 1 cp 2 9.0s True True",
			"CheckpointReachedEvent A lap 1 cp 0 10.0s True True", "LapCompletedEvent A lap 1 30.0s True True",
			"CheckpointReachedEvent B lap 1 cp 0 11.0s True False", "LapCompletedEvent B lap 1 32.0s True False",
			"CheckpointReachedEvent A lap 2 cp 1 11.0s False False", "CheckpointReachedEvent B lap 2 cp 1 9.0s True True",
			"CheckpointReachedEvent B lap 2 cp 2 8.0s True True", "CheckpointReachedEvent A lap 2 cp 2 10.0s False False",
			"CheckpointReachedEvent B lap 2 cp 0 9.0s True True", "LapCompletedEvent B lap 2 26.0s True True", "RaceCompletedEvent B 26.0s 58.0s",
			"CheckpointReachedEvent A lap 2 cp 0 9.0s True False", "LapCompletedEvent A lap 2 30.0s False False", "RaceCompletedEvent A 30.0s 60.0s",
			"RaceEndEvent B A",
		}, recorder.events);
	}

	[Fact]
	public void OutOfOrderCheckpointIsMissedAndRepeatsAndOtherCollidersAreIgnored()
	{
		// No events come from the cp[2] pass at 4, the repeated cp[0] and cp[1] passes, or the
		// stray box. Timing starts with cp[0] at 2, so cp 1 reads 6 - 2 = 4.0s and cp 2 reads 8 -
		// 6 = 2.0s.
		SetUpRace(1);
		Car a = Car.Create("A", new Vector3(0f, 0f, -50f), Quaternion.identity);
		Collider[] cp = manager.checkpoints;
		BaseCheckpoint stray = BaseCheckpoint.Create(new Vector3(50f, 0f, 0f), Quaternion.identity, Vector3.zero, Vector3.one);
		Pass(a, cp[1], 1f);
		Pass(a, cp[0], 2f);
		Pass(a, cp[0], 3f);
		Pass(a, cp[2], 4f);
		Pass(a, stray, 5f);
		Pass(a, cp[1], 6f);
		Pass(a, cp[1], 7f);
		Pass(a, cp[2], 8f);
		Assert.Equal(new[] {
			"RaceStartEvent A",
			"CheckpointMissedEvent A lap 1 0>1 got 2",
			"CheckpointReachedEvent A lap 1 cp 1 4.0s True True",
			"CheckpointReachedEvent A lap 1 cp 2 2.0s True True",
		}, recorder.events);
	}

	[Fact]
	public void CarEnteringARespawnColliderGoesBackToItsRespawnPointOrToTheTarget()
	{
		Car car = CarAt(0.1f);
		// Five steps at speed 20 move the car along the line; the respawn check then uses the node
		// for the trackPercentage it has reached.
		for (int i = 0; i < 5; i++)
		{
			InputAt(car, 20f);
		}
		RacingLineNode respawnNode = car.ai.racingLine.GetNode(car.ai.trackPercentage);
		BaseRespawnCollider respawn = BaseRespawnCollider.Create(new Vector3(40f, 0f, 0f), Quaternion.identity, Vector3.zero, new Vector3(10f, 4f, 10f));
		Assert.IsType<RespawnCollider>(respawn);
		car.transform.position = new Vector3(40f, 0f, 0f);
		Physics.Simulate(dt);
		Assert.Equal(respawnNode.position.x, car.transform.position.x, 3);
		Assert.Equal(respawnNode.position.z, car.transform.position.z, 3);
		Assert.Equal(1f, car.transform.position.y, 3);
		// This step leaves the car outside the box before it is put back in.
		Physics.Simulate(dt);

		// With a target set, the car lands exactly on it, at height 0 rather than 1, and takes its
		// rotation: 90 degrees about y turns forward into Vector3.right.
		respawn.respawnTarget = new GameObject("Target").transform;
		respawn.respawnTarget.position = new Vector3(7f, 0f, 7f);
		respawn.respawnTarget.rotation = Quaternion.Euler(0f, 90f, 0f);
		car.transform.position = new Vector3(40f, 0f, 0f);
		Physics.Simulate(dt);
		Assert.True(car.transform.position == new Vector3(7f, 0f, 7f));
		Assert.True(car.transform.forward == Vector3.right);
	}
}
