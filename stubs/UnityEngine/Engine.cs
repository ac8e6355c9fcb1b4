// A stand-in for the Unity engine: clock, platform, input, drawing, physics and JSON, with only the
// members that the project calls. The host (a game loop, a test) sets the clock and the devices'
// state through plain static members, as there is no engine, device or screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// The host advances it at each fixed step.
		/// </summary>
		public static float fixedTime { get; set; }
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, WindowsWebPlayer, WindowsEditor, LinuxPlayer, WP8Player }

	public static class Application
	{
		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}
	}

	public struct DrawnLine
	{
		public Vector3 start;
		public Vector3 end;
		public Color color;
	}

	/// <summary>
	/// Keeps what was drawn, as there is no screen; the host clears it.
	/// </summary>
	public static class Debug
	{
		public static readonly List<DrawnLine> lines = new List<DrawnLine>();

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { lines.Add(new DrawnLine { start = start, end = end, color = color }); }
	}

	public static class Gizmos
	{
		public static readonly List<DrawnLine> lines = new List<DrawnLine>();

		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { lines.Add(new DrawnLine { start = from, end = to, color = color }); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>
	/// The devices' state, set by the host: axes set up with their values, keys held down, the
	/// device's tilt and the touches on the screen.
	/// </summary>
	public static class Input
	{
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static readonly HashSet<string> keysDown = new HashSet<string>();
		public static readonly List<Touch> touches = new List<Touch>();
		public static Vector3 acceleration { get; set; }

		public static int touchCount { get { return touches.Count; } }

		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(string name) { return keysDown.Contains(name); }

		/// <summary>
		/// As in Unity, an axis that is not set up throws.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			float value;
			if (!axes.TryGetValue(axisName, out value))
			{
				throw new ArgumentException("Input Axis " + axisName + " is not setup.");
			}
			return value;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<Tuple<Collider, Collider>> overlapping = new HashSet<Tuple<Collider, Collider>>();

		static List<Collider> Colliders()
		{
			return GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).ToList();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}

		/// <summary>
		/// Casts against each collider's bounds, grown by the radius, on the mask's layers; the nearest
		/// hit wins and a collider that the ray starts inside is skipped, as in Unity.
		/// </summary>
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			Vector3 dir = direction.normalized;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				Bounds b = c.bounds;
				b.extents += Vector3.one * radius;
				if (b.Contains(origin))
				{
					continue;
				}
				float near = 0f, far = maxDistance;
				float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z }, lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
				for (int axis = 0; axis < 3 && near <= far; axis++)
				{
					if (Math.Abs(d[axis]) < 1e-9f)
					{
						if (o[axis] < lo[axis] || o[axis] > hi[axis]) far = -1f;
						continue;
					}
					float t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far && near < hitInfo.distance)
				{
					hitInfo = new RaycastHit { point = origin + dir * near, distance = near, collider = c };
				}
			}
			return hitInfo.collider != null;
		}

		/// <summary>
		/// For the host: moves each Rigidbody by its velocity, then sends OnTriggerEnter(other) to a
		/// trigger collider's object when another collider starts to overlap it.
		/// </summary>
		public static void Simulate(float step)
		{
			foreach (Rigidbody r in GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
			{
				r.position += r.velocity * step;
			}
			List<Collider> colliders = Colliders();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			foreach (Collider trigger in colliders.Where(c => c.isTrigger))
			{
				foreach (Collider other in colliders.Where(c => c.gameObject != trigger.gameObject && c.bounds.Intersects(trigger.bounds)))
				{
					Tuple<Collider, Collider> pair = Tuple.Create(trigger, other);
					now.Add(pair);
					if (!overlapping.Contains(pair))
					{
						trigger.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			overlapping.Clear();
			overlapping.UnionWith(now);
		}
	}

	/// <summary>
	/// Hands on to Newtonsoft.Json, reading fields as Unity serializes them.
	/// </summary>
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new UnityContractResolver() };

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonConvert.PopulateObject(json, objectToOverwrite, settings);
		}

		/// <summary>
		/// Public fields and [SerializeField] non-public ones, no properties; a class with no
		/// parameterless constructor is made without running one.
		/// </summary>
		class UnityContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				return Serialization.SerializedFields(objectType).Cast<MemberInfo>().ToList();
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.ValueProvider = new ReflectionValueProvider(member);
				property.Readable = true;
				property.Writable = true;
				return property;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				if (!objectType.IsValueType && objectType.GetConstructor(Type.EmptyTypes) == null)
				{
					contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
					contract.DefaultCreatorNonPublic = false;
				}
				return contract;
			}
		}
	}
}
