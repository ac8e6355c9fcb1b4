// A stand-in for the Unity engine: Unity's math types, with only the members that the project calls.
using System;
using N = System.Numerics;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero      { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one       { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up        { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down      { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left      { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right     { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward   { get { return new Vector3(0f, 0f, 1f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

		/// <summary>
		/// As in Unity, a vector too short to normalize gives zero.
		/// </summary>
		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		internal N.Vector3 ToNumerics() { return new N.Vector3(x, y, z); }
		internal static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

		public static float Dot(Vector3 a, Vector3 b) { return N.Vector3.Dot(a.ToNumerics(), b.ToNumerics()); }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return From(N.Vector3.Cross(a.ToNumerics(), b.ToNumerics())); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }

		/// <summary>
		/// Unsigned angle in degrees; 0 when either vector is zero, as in Unity.
		/// </summary>
		public static float Angle(Vector3 from, Vector3 to)
		{
			float denominator = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (denominator < 1e-15f)
			{
				return 0f;
			}
			return (float)Math.Acos(Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		/// <summary>
		/// Approximate, as in Unity: vectors closer than 1e-5 are equal.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		/// <summary>
		/// Equals here goes through the approximate ==, so vectors closer than 1e-5 count as equal,
		/// unlike Unity, whose Equals compares the three components exactly.
		/// </summary>
		public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
		public override int GetHashCode() { return ToNumerics().GetHashCode(); }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		N.Quaternion ToNumerics() { return new N.Quaternion(x, y, z, w); }
		static Quaternion From(N.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

		/// <summary>
		/// Degrees, applied as Unity does: z first, then x, then y.
		/// </summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return From(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		/// <summary>
		/// The rotation whose forward is forward and whose up is as near up as it can be; identity for
		/// a zero forward, as in Unity.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 z = forward.normalized;
			if (z == Vector3.zero)
			{
				return identity;
			}
			Vector3 x = Vector3.Cross(up, z).normalized;
			if (x == Vector3.zero)
			{
				// forward is parallel to up: any right angle to it will do.
				x = Vector3.Cross(Mathf.Abs(z.x) < 0.9f ? Vector3.right : Vector3.forward, z).normalized;
			}
			Vector3 y = Vector3.Cross(z, x);
			// System.Numerics matrices take row vectors, so the rows are the images of the axes.
			N.Matrix4x4 m = new N.Matrix4x4(x.x, x.y, x.z, 0f, y.x, y.y, y.z, 0f, z.x, z.y, z.z, 0f, 0f, 0f, 0f, 1f);
			return From(N.Quaternion.Normalize(N.Quaternion.CreateFromRotationMatrix(m)));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) { return From(N.Quaternion.Concatenate(b.ToNumerics(), a.ToNumerics())); }
		public static Vector3 operator *(Quaternion q, Vector3 v) { return Vector3.From(N.Vector3.Transform(v.ToNumerics(), q.ToNumerics())); }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		/// <summary>
		/// As in Unity, the sign of 0 is 1.
		/// </summary>
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Min(params float[] values) { float m = values.Length > 0 ? values[0] : 0f; foreach (float v in values) m = Min(m, v); return m; }
		public static float Max(params float[] values) { float m = values.Length > 0 ? values[0] : 0f; foreach (float v in values) m = Max(m, v); return m; }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float InverseLerp(float a, float b, float value) { return a != b ? Clamp01((value - a) / (b - a)) : 0f; }
		public static bool Approximately(float a, float b) { return Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), float.Epsilon * 8f); }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) {}

		public static Color red     { get { return new Color(1f, 0f, 0f); } }
		public static Color blue    { get { return new Color(0f, 0f, 1f); } }
		public static Color cyan    { get { return new Color(0f, 1f, 1f); } }
		public static Color yellow  { get { return new Color(1f, 0.92f, 0.016f); } }
		public static Color white   { get { return new Color(1f, 1f, 1f); } }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public bool Contains(Vector3 point) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.extents = size * 0.5f; }

		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Contains(Vector3 point)
		{
			return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y && point.z >= min.z && point.z <= max.z;
		}

		public bool Intersects(Bounds other)
		{
			return min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y && min.z <= other.max.z && max.z >= other.min.z;
		}
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}
}
