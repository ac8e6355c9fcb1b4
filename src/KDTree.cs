using UnityEngine;

/// <summary>
/// A k-d tree over 3D points: each node splits its points at the median along x, y and z in turn,
/// so a nearest-point search visits only the branches that can hold a closer point.
/// </summary>
public class KDTree {

	protected int _index;
	protected int _axis;
	protected Vector3 _point;
	protected KDTree _lower;
	protected KDTree _higher;

	/// <summary>
	/// Builds the tree; FindNearest returns indexes into points.
	/// </summary>
	public static KDTree MakeFromPoints(Vector3[] points) {
		int[] indexes = new int[points.Length];
		for (int i = 0; i < indexes.Length; i++) {
			indexes[i] = i;
		}
		return _Build(points, indexes, 0, indexes.Length, 0);
	}

	protected static KDTree _Build(Vector3[] points, int[] indexes, int start, int end, int depth) {
		if (start >= end) {
			return null;
		}
		int axis = depth % 3;
		System.Array.Sort(indexes, start, end - start, Comparer.ByAxis(points, axis));
		int median = (start + end) / 2;
		KDTree tree = new KDTree();
		tree._index = indexes[median];
		tree._axis = axis;
		tree._point = points[tree._index];
		tree._lower = _Build(points, indexes, start, median, depth + 1);
		tree._higher = _Build(points, indexes, median + 1, end, depth + 1);
		return tree;
	}

	/// <summary>
	/// Index of the point nearest to position.
	/// </summary>
	public int FindNearest(Vector3 position) {
		int best = _index;
		float bestDistance = float.PositiveInfinity;
		_Search(position, ref best, ref bestDistance);
		return best;
	}

	protected void _Search(Vector3 position, ref int best, ref float bestDistance) {
		float distance = (position - _point).sqrMagnitude;
		if (distance < bestDistance) {
			bestDistance = distance;
			best = _index;
		}
		float offset = _Coordinate(position, _axis) - _Coordinate(_point, _axis);
		KDTree near = offset < 0 ? _lower : _higher;
		KDTree far = offset < 0 ? _higher : _lower;
		if (near != null) {
			near._Search(position, ref best, ref bestDistance);
		}
		// The far side can only hold a closer point when the splitting plane is closer than the best.
		if (far != null && offset * offset < bestDistance) {
			far._Search(position, ref best, ref bestDistance);
		}
	}

	protected static float _Coordinate(Vector3 v, int axis) {
		return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
	}

	protected class Comparer : System.Collections.Generic.IComparer<int> {
		Vector3[] points;
		int axis;

		public static Comparer ByAxis(Vector3[] points, int axis) {
			Comparer comparer = new Comparer();
			comparer.points = points;
			comparer.axis = axis;
			return comparer;
		}

		public int Compare(int a, int b) {
			return _Coordinate(points[a], axis).CompareTo(_Coordinate(points[b], axis));
		}
	}
}
