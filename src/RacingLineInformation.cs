using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Samples the racing line at evenly spaced relative positions and indexes the sampled positions in
/// a KD tree for nearest-node lookups.
/// </summary>
[Serializable]
public class RacingLineInformation
{
	#region Constructors

	public RacingLineInformation(BaseRacingLine racingLine)
		: this(racingLine, 1f) {}

	public RacingLineInformation(BaseRacingLine racingLine, float distanceBetweenNodes)
	{
		this.racingLine = racingLine;

		try
		{
			// step is a fraction of the whole track; e.g. 1 unit between nodes on a 500 unit track
			// gives 0.002, so about 500 nodes.
			step            = distanceBetweenNodes / racingLine.trackLength;
			var nodesVector = new List<Vector3>();
			nodes           = new List<RacingLineNode>();

			// Positions run over [0, 1), so the node at 1 is never sampled again, since it would
			// repeat the one at 0. Each position is the node count times step, so rounding does not
			// add up, and one within a hundredth of a step of 1 counts as 1.
			for (var relativePosition = 0f; relativePosition < 1f - 0.01f * step; relativePosition = nodes.Count * step)
			{
				var node = racingLine.GetNode(relativePosition);
				nodesVector.Add(node.position);
				nodes.Add(node);
			}

			// Tree points are added in the same order as nodes, so a point's index in the tree
			// matches its index in nodes.
			nodeTree = KDTree.MakeFromPoints(nodesVector.ToArray());
		}
		catch (NullReferenceException) {}
	}

	#endregion

	#region Properties

	public BaseRacingLine racingLine { get; private set; }

	public List<RacingLineNode> nodes { get; private set; }

	public KDTree nodeTree { get; private set; }

	public float step { get; private set; }

	#endregion
}
