/*
 * Checks racing lines loaded from JSON and the helpers used around them. Node lookup wraps the lap
 * fraction and interpolates between nodes, sectors feed track information over a range, and the
 * vehicle keeps a list of lines. KDTree nearest search and MathHelper geometry are also checked.
 * squareJson places four nodes at the corners of a 100 square, so each node starts a quarter of a
 * 400 loop; the first two tests drive on the track.json line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RacingLineTests : SceneTest
{
	// A square of 100 m sides; sectors are given out of order.
	const string squareJson = @"{""_nodes"":[
		{""_position"":{""x"":0,""y"":0,""z"":0},""_leftBorderDistance"":4,""_rightBorderDistance"":4,""_leftWallDistance"":6,""_rightWallDistance"":6,""_maxSpeed"":10},
		{""_position"":{""x"":100,""y"":0,""z"":0},""_leftBorderDistance"":6,""_rightBorderDistance"":6,""_leftWallDistance"":8,""_rightWallDistance"":8,""_maxSpeed"":20},
		{""_position"":{""x"":100,""y"":0,""z"":100},""_leftBorderDistance"":4,""_rightBorderDistance"":4,""_leftWallDistance"":6,""_rightWallDistance"":6,""_maxSpeed"":30},
		{""_position"":{""x"":0,""y"":0,""z"":100},""_leftBorderDistance"":4,""_rightBorderDistance"":4,""_leftWallDistance"":6,""_rightWallDistance"":6,""_maxSpeed"":40}],
		""_sectors"":[{""start"":0.5,""gripModifier"":1,""lookAheadDistance"":0.04},{""start"":0,""gripModifier"":0.7,""lookAheadDistance"":0.02}]}";

	[Fact]
	public void CarDrivesTwoLapsInsideItsWallsAndSlowsForTheTightCorner()
	{
		Car car = CarAt(0f);
		int laps = 0;
		float previous = 0f, farthest = 0f, cornerSpeed = float.MaxValue, straightSpeed = 0f;
		for (int i = 0; i < 5000 && laps < 2; i++)
		{
			Step(car);
			float p = car.ai.trackPercentage;
			// A lap counts when the fraction wraps from above 0.9 to below 0.1. The 5000-step cap
			// makes a stuck car fail the lap count.
			laps += previous > 0.9f && p < 0.1f ? 1 : 0;
			previous = p;
			farthest = Mathf.Max(farthest, car.ai.racingLineDistance);
			Vector3 position = car.transform.position;
			if (position.z < -100f && position.x > 62f)
			{
				cornerSpeed = Mathf.Min(cornerSpeed, car.ai.speed);
			}
			if (position.x < 10f && Mathf.Abs(position.z) < 20f)
			{
				straightSpeed = Mathf.Max(straightSpeed, car.ai.speed);
			}
		}
		Assert.Equal(2, laps);
		Assert.InRange(farthest, 0f, 9f);
		// The lower bound 1 fails a car that stops in the corner; the upper bound requires the
		// corner minimum to be at most 60% of the top speed on the straight.
		Assert.InRange(cornerSpeed, 1f, 0.6f * straightSpeed);
	}

	[Fact]
	public void RacingLineInTheSceneIsFoundAndDrivenByInit()
	{
		// The line is made before the car and Car.Create is given no track, yet the car picks up
		// this same line.
		BaseRacingLine line = BaseRacingLine.FromJson(trackJson, new GameObject("Scene line"));
		RacingLineNode start = line.GetNode(0f);
		Car car = Car.Create("Car", start.position, start.rotation);
		Assert.Same(line, car.ai.racingLine);
		for (int i = 0; i < 200; i++)
		{
			Step(car);
		}
		Assert.InRange(car.ai.trackPercentage, 0.05f, 0.5f);
	}

	[Fact]
	public void RacingLineCallsWorkOnLoadedLines()
	{
		Car car = Car.Create("Car", Vector3.zero, Quaternion.identity, Track(), Track());
		ProRacingAI ai = car.ai;
		BaseRacingLine first = ai.GetRacingLine(0), second = ai.GetRacingLine(1);
		BaseRacingLine square = BaseRacingLine.FromJson(squareJson, new GameObject("Square"));
		Assert.Equal(2, ai.CountRacingLines());
		Assert.NotSame(first, second);
		Assert.Equal(1, ai.IndexOfRacingLine(second));
		ai.InsertRacingLine(0, square);
		Assert.Equal(0, ai.IndexOfRacingLine(square));
		Assert.Equal(2, ai.IndexOfRacingLine(second));
		// Index 7 is past the end of three lines, yet racingLine gives second, the line at index
		// 2.
		ai.currentRacingLine = 7;
		Assert.Same(second, ai.racingLine);
		ai.RemoveRacingLine(square);
		// After square is removed by reference, index 0 is first, so second is left alone; an
		// index past the end then gives null.
		ai.RemoveRacingLine(0);
		Assert.Equal(1, ai.CountRacingLines());
		Assert.Equal(-1, ai.IndexOfRacingLine(first));
		Assert.Same(second, ai.GetRacingLine(0));
		Assert.Null(ai.GetRacingLine(1));
	}

	[Fact]
	public void GetNodeWrapsAndInterpolatesFacingAlongTheLine()
	{
		BaseRacingLine line = BaseRacingLine.FromJson(squareJson, new GameObject("Square"));
		// The length includes the closing side: 4 × 100 = 400. The width averages left plus right
		// border, (8 + 12 + 8 + 8) / 4 = 9.
		Assert.Equal(400f, line.trackLength, 3);
		Assert.Equal(9f, line.averageTrackWidth, 3);
		// 0.125 lies halfway between nodes 0 and 1, giving means: maxSpeed (10 + 20) / 2 = 15,
		// left border (4 + 6) / 2 = 5, right wall (6 + 8) / 2 = 7, and a 5 + 5 = 10 border span.
		RacingLineNode node = line.GetNode(0.125f);
		Assert.True(node.position == new Vector3(50f, 0f, 0f));
		Assert.Equal(15f, node.maxSpeed, 3);
		Assert.Equal(5f, node.leftBorderDistance, 3);
		Assert.Equal(7f, node.rightWallDistance, 3);
		// Halfway along the first side the line runs along x, so the borders lie across it.
		Assert.True(node.rotation * Vector3.forward == Vector3.right);
		Assert.Equal(0f, Vector3.Dot(node.leftBorderPosition - node.rightBorderPosition, Vector3.right), 3);
		Assert.Equal(10f, Vector3.Distance(node.leftBorderPosition, node.rightBorderPosition), 3);
		// Fractions wrap by whole laps, negative ones included, and 1 maps back to the first node.
		foreach (float p in new float[] { 1.125f, -0.875f, 3.125f })
		{
			Assert.True(line.GetNode(p).position == node.position);
		}
		Assert.True(line.GetNode(1f).position == Vector3.zero);
	}

	[Fact]
	public void SectorsCoverTheLapAndTrackInformationTakesTheMostCautious()
	{
		BaseRacingLine line = BaseRacingLine.FromJson(squareJson, new GameObject("Square"));
		// Sector starts are sorted, so 0 to 0.5 has grip 0.7 and 0.5 to 1 has grip 1; 1.6 wraps to
		// 0.6 and -0.6 wraps to 0.4.
		Assert.Equal(0.7f, line.GetSector(0.25f).gripModifier);
		Assert.Equal(1f, line.GetSector(0.75f).gripModifier);
		Assert.Equal(1f, line.GetSector(1.6f).gripModifier);
		Assert.Equal(0.7f, line.GetSector(-0.6f).gripModifier);
		TrackSector information = line.GetTrackInformation(0.6f, 0.9f);
		Assert.Equal(1f, information.gripModifier);
		Assert.Equal(0.04f, information.lookAheadDistance);
		// A range crossing 1 wraps into the 0.7 sector and takes the lowest grip and lookahead
		// among the sectors it spans.
		information = line.GetTrackInformation(0.9f, 1.1f);
		Assert.Equal(0.7f, information.gripModifier);
		Assert.Equal(0.02f, information.lookAheadDistance);
		// Values the JSON omits read 1, and a line with no sectors still gives grip 1.
		Assert.Equal(1f, line.GetSector(0.6f).decelerationModifier);
		BaseRacingLine bare = BaseRacingLine.FromJson(@"{""_nodes"":[{""_position"":{""x"":0,""y"":0,""z"":0}},{""_position"":{""x"":9,""y"":0,""z"":0}}]}", new GameObject("Bare"));
		Assert.Equal(1f, bare.GetTrackInformation(0.2f, 0.4f).gripModifier);
	}

	[Fact]
	public void FindNearestMatchesAPlainScan()
	{
		// The fixed seed keeps the points repeatable. Squared distances are compared rather than
		// indices, so a tie between two points still passes.
		System.Random random = new System.Random(7);
		Func<float> next = () => (float)random.NextDouble() * 200f - 100f;
		Vector3[] points = new Vector3[500];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = new Vector3(next(), next() * 0.1f, next());
		}
		KDTree tree = KDTree.MakeFromPoints(points);
		for (int q = 0; q < 300; q++)
		{
			Vector3 query = new Vector3(next(), next() * 0.1f, next());
			float best = float.MaxValue;
			foreach (Vector3 point in points)
			{
				best = Mathf.Min(best, (point - query).sqrMagnitude);
			}
			Assert.Equal(best, (points[tree.FindNearest(query)] - query).sqrMagnitude);
		}
	}

	[Fact]
	public void GetAngleIsPositiveToTheRightAboutUp()
	{
		// The sign follows the third vector as the axis: right is +90 about up, a turn toward -x
		// is -45, and tilting up 30 degrees about right is -30.
		Assert.Equal(90f, MathHelper.GetAngle(Vector3.forward, Vector3.right, Vector3.up), 3);
		Assert.Equal(-45f, MathHelper.GetAngle(Vector3.forward, new Vector3(-1f, 0f, 1f), Vector3.up), 3);
		Assert.Equal(-30f, MathHelper.GetAngle(Vector3.forward, Quaternion.Euler(-30f, 0f, 0f) * Vector3.forward, Vector3.right), 3);
	}

	[Fact]
	public void CircleRadiusAndMaxSpeedFollowTheGeometry()
	{
		// A circle that leaves the origin heading forward through (-10,0,10) has radius 10; a
		// point straight ahead gives Infinity even when raised 3 in y.
		Assert.Equal(10f, MathHelper.GetCircleRadius(Vector3.zero, Quaternion.identity, new Vector3(-10f, 0f, 10f)), 3);
		Assert.Equal(Mathf.Infinity, MathHelper.GetCircleRadius(Vector3.zero, Quaternion.identity, new Vector3(0f, 3f, 10f)));
		Assert.Equal(40f, MathHelper.GetCircleRadius(20f, 1f, 10f, 0f), 3);
		Assert.Equal(40f, MathHelper.GetCircleRadius(20f, 0f, 10f, 45f), 3);
		Assert.Equal(0f, MathHelper.GetCircleRadius(20f, 2f, 10f, 80f));
		// Straight ahead only braking counts; on a tight circle its corner speed does.
		Assert.Equal(Mathf.Sqrt(100f + 2f * 10f * 20f), MathHelper.GetMaxSpeed(Vector3.zero, Quaternion.identity, new Vector3(0f, 0f, 20f), 10f, 1f, 1f, 10f, 0f), 3);
		Assert.Equal(10f, MathHelper.GetMaxSpeed(Vector3.zero, Quaternion.identity, new Vector3(10f, 0f, 10f), 30f, 1f, 1f, 10f, 0f), 3);
		// 5π is a quarter of a radius-10 circle, so the distance to (10,0,10) is taken along the
		// arc rather than the 14.1 chord.
		Assert.Equal(Mathf.Sqrt(400f + 2f * 10f * 5f * Mathf.PI), MathHelper.GetMaxSpeed(Vector3.zero, Quaternion.identity, new Vector3(10f, 0f, 10f), 20f, 10f, 1f, 10f, 0f), 2);
	}
}
