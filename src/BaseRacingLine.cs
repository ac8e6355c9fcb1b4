using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A closed racing line: its nodes in driving order, the last joining back to the first, and the
/// track sectors in order of the lap fraction where each starts. A scene or a JSON file fills both.
/// </summary>
public class BaseRacingLine : MonoBehaviour {

	[SerializeField]
	protected List<RacingLineNode> _nodes = new List<RacingLineNode>();
	[SerializeField]
	protected List<TrackSector> _sectors = new List<TrackSector>();

	// Distance along the line from the first node to each node, and to the first node again.
	protected float[] _distances;

	/// <summary>
	/// Length in metres through the nodes and back to the first.
	/// </summary>
	public float trackLength {
		get {
			float[] distances = _GetDistances();
			return distances[distances.Length - 1];
		}
	}

	public float averageTrackWidth {
		get {
			float width = 0f;
			foreach (RacingLineNode node in _nodes) {
				width += node.trackWidth;
			}
			return _nodes.Count > 0 ? width / _nodes.Count : 0f;
		}
	}

	/// <summary>
	/// A new node at that fraction of the lap, wrapped into [0, 1), interpolated between the nodes on
	/// either side and facing along the line.
	/// </summary>
	public RacingLineNode GetNode(float relativePosition) {
		float[] distances = _GetDistances();
		float distance = _Wrap(relativePosition) * distances[_nodes.Count];
		int index = 0;
		while (index < _nodes.Count - 1 && distances[index + 1] <= distance) {
			index++;
		}
		float segment = distances[index + 1] - distances[index];
		float t = segment > 0f ? (distance - distances[index]) / segment : 0f;
		RacingLineNode a = _nodes[index];
		RacingLineNode b = _nodes[(index + 1) % _nodes.Count];
		Vector3 forward = Vector3.Lerp(_GetForward(index), _GetForward(index + 1), t);
		return new RacingLineNode(
			Vector3.Lerp(a.position, b.position, t),
			Quaternion.LookRotation(forward),
			Mathf.Lerp(a.leftBorderDistance, b.leftBorderDistance, t),
			Mathf.Lerp(a.rightBorderDistance, b.rightBorderDistance, t),
			Mathf.Lerp(a.leftWallDistance, b.leftWallDistance, t),
			Mathf.Lerp(a.rightWallDistance, b.rightWallDistance, t),
			Mathf.Lerp(a.banking, b.banking, t),
			Mathf.Lerp(a.maxSpeed, b.maxSpeed, t),
			a.isCheckpoint);
	}

	/// <summary>
	/// The sector that covers p; the last runs to the end of the lap, and a line without sectors acts
	/// as one sector of default values.
	/// </summary>
	public TrackSector GetSector(float p) {
		if (_sectors.Count == 0) {
			return new TrackSector();
		}
		p = _Wrap(p);
		TrackSector sector = _sectors[_sectors.Count - 1];
		foreach (TrackSector s in _sectors) {
			if (s.start <= p) {
				sector = s;
			}
		}
		return sector;
	}

	/// <summary>
	/// One sector for the range from..to, wrapping past 1, with the most cautious values of every
	/// sector that it touches: the least grip, deceleration and look-ahead.
	/// </summary>
	public TrackSector GetTrackInformation(float from, float to) {
		TrackSector first = GetSector(from);
		TrackSector information = new TrackSector();
		information.start = first.start;
		information.gripModifier = first.gripModifier;
		information.decelerationModifier = first.decelerationModifier;
		information.lookAheadDistance = first.lookAheadDistance;
		foreach (TrackSector s in _sectors) {
			if (to - from >= 1f || _Wrap(s.start - from) <= to - from) {
				information.gripModifier = Mathf.Min(information.gripModifier, s.gripModifier);
				information.decelerationModifier = Mathf.Min(information.decelerationModifier, s.decelerationModifier);
				information.lookAheadDistance = Mathf.Min(information.lookAheadDistance, s.lookAheadDistance);
			}
		}
		return information;
	}

	/// <summary>
	/// Adds the racing line to gameObject and fills it from json, named as the fields are serialized
	/// ("_nodes", "_position", ...); each node is rebuilt so that its derived positions hold and it
	/// faces along the line.
	/// </summary>
	public static BaseRacingLine FromJson(string json, GameObject gameObject) {
		BaseRacingLine racingLine = gameObject.AddComponent<BaseRacingLine>();
		JsonUtility.FromJsonOverwrite(json, racingLine);
		List<RacingLineNode> nodes = racingLine._nodes;
		for (int i = 0; i < nodes.Count; i++) {
			RacingLineNode n = nodes[i];
			nodes[i] = new RacingLineNode(n.position, Quaternion.LookRotation(racingLine._GetForward(i)), n.leftBorderDistance, n.rightBorderDistance, n.leftWallDistance, n.rightWallDistance, n.banking, n.maxSpeed, n.isCheckpoint);
		}
		racingLine._sectors.Sort((a, b) => a.start.CompareTo(b.start));
		racingLine._distances = null;
		return racingLine;
	}

	/// <summary>
	/// Direction of the line at a node, from the node before it to the node after it.
	/// </summary>
	protected Vector3 _GetForward(int index) {
		int count = _nodes.Count;
		return (_nodes[(index + 1) % count].position - _nodes[(index + count - 1) % count].position).normalized;
	}

	protected float[] _GetDistances() {
		if (_distances == null || _distances.Length != _nodes.Count + 1) {
			_distances = new float[_nodes.Count + 1];
			for (int i = 0; i < _nodes.Count; i++) {
				_distances[i + 1] = _distances[i] + Vector3.Distance(_nodes[i].position, _nodes[(i + 1) % _nodes.Count].position);
			}
		}
		return _distances;
	}

	protected static float _Wrap(float p) {
		return p - Mathf.Floor(p);
	}
}
