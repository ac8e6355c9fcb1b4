using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Times the race: the vehicles' passes of the checkpoints, in lap order, become race events sent to
/// the callbacks that are set.
/// </summary>
public class BaseCheckpointManager : MonoBehaviour
{
	#region Nested Types

	protected class VehicleRace
	{
		public int lap = 1;
		public int previousCheckpoint;
		public int expectedCheckpoint;
		public float raceStartTime;
		public float lapStartTime;
		public float sectorStartTime;
		public float bestLap = Mathf.Infinity;
		public float[] bestSectors;
		public bool finished;
	}

	#endregion

	#region Fields

	protected static BaseCheckpointManager _instance;

	/// <summary>
	/// In lap order; the first is the start/finish line.
	/// </summary>
	public Collider[] checkpoints;
	public int laps = 3;
	public EventCallback raceStartCallback;
	public EventCallback checkpointReachedCallback;
	public EventCallback checkpointMissedCallback;
	public EventCallback lapCompletedCallback;
	public EventCallback raceCompletedCallback;
	public EventCallback raceEndCallback;

	protected Dictionary<VehicleInterface, VehicleRace> races = new Dictionary<VehicleInterface, VehicleRace>();
	protected List<VehicleInterface> classification = new List<VehicleInterface>();
	protected float[] absoluteBestSectors;
	protected float absoluteBestLap = Mathf.Infinity;

	#endregion

	#region Properties

	/// <summary>
	/// The manager in the scene, made on a new GameObject on first use when the scene has none.
	/// </summary>
	public static BaseCheckpointManager instance
	{
		get
		{
			if (_instance == null)
			{
				new GameObject("Checkpoint Manager").AddComponent<BaseCheckpointManager>();
			}
			return _instance;
		}
	}

	#endregion

	#region Public Methods

	public List<VehicleInterface> GetVehicles()
	{
		return ProRacingAI.FindVehicles();
	}

	/// <summary>
	/// Times from Time.fixedTime. A repeat of the checkpoint just passed, and a collider not in
	/// checkpoints, are ignored.
	/// </summary>
	public void RegisterCheckpoint(VehicleInterface vehicle, Collider checkpoint)
	{
		int index = System.Array.IndexOf(checkpoints, checkpoint);
		float time = Time.fixedTime;
		VehicleRace race;
		if (index < 0)
		{
			return;
		}
		if (!races.TryGetValue(vehicle, out race))
		{
			// The first pass of the start line starts the vehicle's race.
			if (index == 0)
			{
				race = new VehicleRace();
				race.raceStartTime = race.lapStartTime = race.sectorStartTime = time;
				race.expectedCheckpoint = 1 % checkpoints.Length;
				race.bestSectors = NoTimes(checkpoints.Length);
				races[vehicle] = race;
				Send(raceStartCallback, new RaceStartEvent(vehicle));
			}
			return;
		}
		if (race.finished || (index == race.previousCheckpoint && index != race.expectedCheckpoint))
		{
			return;
		}
		if (index != race.expectedCheckpoint)
		{
			Send(checkpointMissedCallback, new CheckpointMissedEvent(vehicle, race.lap, race.previousCheckpoint, race.expectedCheckpoint, index));
			return;
		}

		float sectorTime = time - race.sectorStartTime;
		if (absoluteBestSectors == null || absoluteBestSectors.Length != checkpoints.Length)
		{
			absoluteBestSectors = NoTimes(checkpoints.Length);
		}
		bool personalBest = sectorTime < race.bestSectors[index];
		bool absoluteBest = sectorTime < absoluteBestSectors[index];
		race.bestSectors[index] = Mathf.Min(race.bestSectors[index], sectorTime);
		absoluteBestSectors[index] = Mathf.Min(absoluteBestSectors[index], sectorTime);
		race.sectorStartTime = time;
		race.previousCheckpoint = index;
		race.expectedCheckpoint = (index + 1) % checkpoints.Length;
		Send(checkpointReachedCallback, new CheckpointReachedEvent(vehicle, race.lap, index, sectorTime, personalBest, absoluteBest));

		if (index == 0)
		{
			float lapTime = time - race.lapStartTime;
			personalBest = lapTime < race.bestLap;
			absoluteBest = lapTime < absoluteBestLap;
			race.bestLap = Mathf.Min(race.bestLap, lapTime);
			absoluteBestLap = Mathf.Min(absoluteBestLap, lapTime);
			race.lapStartTime = time;
			Send(lapCompletedCallback, new LapCompletedEvent(vehicle, race.lap, lapTime, personalBest, absoluteBest));
			if (race.lap >= laps)
			{
				race.finished = true;
				classification.Add(vehicle);
				Send(raceCompletedCallback, new RaceCompletedEvent(vehicle, race.bestLap, time - race.raceStartTime));
				if (GetVehicles().TrueForAll(v => classification.Contains(v)))
				{
					Send(raceEndCallback, new RaceEndEvent(classification.ToArray()));
				}
			}
			else
			{
				race.lap++;
			}
		}
	}

	#endregion

	#region Protected Methods

	protected void Awake()
	{
		_instance = this;
	}

	protected static float[] NoTimes(int count)
	{
		float[] times = new float[count];
		for (int i = 0; i < count; i++)
		{
			times[i] = Mathf.Infinity;
		}
		return times;
	}

	/// <summary>
	/// An event goes out only to a callback that names both an object and a method.
	/// </summary>
	protected void Send(EventCallback callback, object raceEvent)
	{
		if (callback != null && callback.gameObject != null && !string.IsNullOrEmpty(callback.methodName))
		{
			callback.gameObject.SendMessage(callback.methodName, raceEvent, SendMessageOptions.DontRequireReceiver);
		}
	}

	#endregion
}
