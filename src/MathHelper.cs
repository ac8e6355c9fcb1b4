using UnityEngine;

/// <summary>
/// Geometry and speed rules that the AI drives by. Angles are in degrees.
/// </summary>
public static class MathHelper {

	/// <summary>
	/// Signed angle from one direction to another about axis, as Unity's Vector3.SignedAngle: a
	/// target to the right of forward, about up, is positive.
	/// </summary>
	public static float GetAngle(Vector3 from, Vector3 to, Vector3 axis) {
		return Vector3.Angle(from, to) * Mathf.Sign(Vector3.Dot(axis, Vector3.Cross(from, to)));
	}

	/// <summary>
	/// Radius of the circle that leaves position along rotation's forward and passes through
	/// destination, in the plane of rotation's forward and right; infinite when it lies straight ahead.
	/// </summary>
	public static float GetCircleRadius(Vector3 position, Quaternion rotation, Vector3 destination) {
		Vector3 direction = destination - position;
		float lateral = Mathf.Abs(Vector3.Dot(direction, rotation * Vector3.right));
		float along = Vector3.Dot(direction, rotation * Vector3.forward);
		if (lateral < 1e-4f) {
			return Mathf.Infinity;
		}
		return (lateral * lateral + along * along) / (2f * lateral);
	}

	/// <summary>
	/// Tightest radius that speed can hold with grip times gravity of sideways grip, helped by
	/// banking in degrees.
	/// </summary>
	public static float GetCircleRadius(float speed, float grip, float gravity, float banking) {
		float lateralAcceleration = GetLateralAcceleration(grip, gravity, banking);
		if (speed < float.Epsilon) {
			return 0f;
		}
		return speed * speed / lateralAcceleration;
	}

	/// <summary>
	/// Highest speed now from which the car can hold the circle to destination and still slow to
	/// destinationMaxSpeed, braking at deceleration times gravity, by the time it gets there.
	/// </summary>
	public static float GetMaxSpeed(Vector3 position, Quaternion rotation, Vector3 destination, float destinationMaxSpeed, float grip, float deceleration, float gravity, float banking) {
		float radius = GetCircleRadius(position, rotation, destination);
		float cornerSpeed = Mathf.Sqrt(radius * GetLateralAcceleration(grip, gravity, banking));
		float chord = Vector3.Distance(position, destination);
		// The way there runs along the arc, which is longer than the chord.
		float distance = float.IsInfinity(radius) ? chord : 2f * radius * (float)System.Math.Asin(Mathf.Min(1f, chord / (2f * radius)));
		float brakingSpeed = Mathf.Sqrt(destinationMaxSpeed * destinationMaxSpeed + 2f * deceleration * gravity * distance);
		return Mathf.Min(cornerSpeed, brakingSpeed);
	}

	/// <summary>
	/// Sideways acceleration a banked turn holds with that grip; infinite once the banking alone holds
	/// the car.
	/// </summary>
	static float GetLateralAcceleration(float grip, float gravity, float banking) {
		float angle = banking * Mathf.Deg2Rad;
		float holding = Mathf.Cos(angle) - grip * Mathf.Sin(angle);
		return holding > float.Epsilon ? gravity * (Mathf.Sin(angle) + grip * Mathf.Cos(angle)) / holding : Mathf.Infinity;
	}
}
