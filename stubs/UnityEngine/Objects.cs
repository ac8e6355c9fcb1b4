// A stand-in for the Unity engine: the scene, its objects and components, and the attributes that
// the project uses. The scene is the list of GameObjects made and not destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute {}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type passed in is discarded, and AddComponent never reads this attribute. In Unity,
		/// adding a component also adds the components it requires.
		/// </summary>
		public RequireComponent(Type type) {}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		internal bool destroyed;

		public string name { get; set; }

		/// <summary>
		/// As in Unity, a destroyed object compares equal to null.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		/// <summary>
		/// The array's element type is the type asked for, so the caller can cast it.
		/// </summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.scene.Where(g => g.activeInHierarchy))
			{
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				found.AddRange(go.components.Where(c => type.IsInstanceOfType(c)));
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				result.SetValue(found[i], i);
			}
			return (Object[])result;
		}

		/// <summary>
		/// Destruction happens at once in this stub: the object leaves the scene and compares equal
		/// to null straight away. Unity delays Destroy until after the current update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				GameObject.scene.Remove(go);
				foreach (GameObject child in GameObject.scene.Where(g => ReferenceEquals(g.transform.parent, go.transform)).ToList())
				{
					Destroy(child);
				}
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			else if (obj is Component)
			{
				((Component)obj).gameObject.components.Remove((Component)obj);
				obj.destroyed = true;
			}
		}
	}

	public class GameObject : Object
	{
		/// <summary>
		/// The scene: every GameObject made and not destroyed, in the order made.
		/// </summary>
		public static readonly List<GameObject> scene = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject() : this("GameObject") {}

		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			AddComponent<Transform>();
			scene.Add(this);
		}

		public string tag { get; set; }
		public int layer { get; set; }
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Only the flag changes here. Unity also calls OnEnable or OnDisable on the object's
		/// behaviours.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		/// <summary>
		/// A tag that was never defined gives an empty array in this stub, unlike Unity, which
		/// throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return scene.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Fills the component's serialized fields as Unity's serializer does, then calls its Awake.
		/// </summary>
		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			components.Add(component);
			Serialization.FillSerializedFields(component, 0);
			// Only Awake is called. Unity also calls OnEnable after Awake on an enabled behaviour,
			// and this stub never does.
			MethodInfo awake = Serialization.FindMethod(type, "Awake", 0);
			if (awake != null)
			{
				awake.Invoke(component, null);
			}
			return component;
		}

		public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		/// <summary>
		/// Calls the method of that name, of any access, on each component.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			// options is ignored, and every component is tried, Transform included. Unity sends
			// only to MonoBehaviours and logs an error under RequireReceiver when no method is
			// found.
			foreach (Component c in components.ToArray())
			{
				MethodInfo method = Serialization.FindMethod(c.GetType(), methodName, 1) ?? Serialization.FindMethod(c.GetType(), methodName, 0);
				if (method != null)
				{
					method.Invoke(c, method.GetParameters().Length == 1 ? new object[] { value } : null);
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
	}

	/// <summary>
	/// Position and rotation are world values; parent is a link only.
	/// </summary>
	public class Transform : Component
	{
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Transform parent { get; set; }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
	}

	public class Behaviour : Component {}

	public class MonoBehaviour : Behaviour {}

	public class Rigidbody : Component
	{
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		/// <summary>
		/// Nothing sleeps in the stand-in's physics.
		/// </summary>
		public void WakeUp() {}
	}

	public abstract class Collider : Component
	{
		public bool isTrigger { get; set; }
		/// <summary>
		/// The world-space box that holds the collider.
		/// </summary>
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Quaternion r = transform.rotation;
				Vector3 e = size * 0.5f;
				Vector3 ax = r * new Vector3(e.x, 0f, 0f), ay = r * new Vector3(0f, e.y, 0f), az = r * new Vector3(0f, 0f, e.z);
				Vector3 extents = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(transform.position + r * center, extents * 2f);
			}
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; private set; }
	}

	public class GUITexture : Behaviour
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }

		public bool HitTest(Vector3 screenPosition) { return pixelInset.Contains(screenPosition); }
	}

	static class Serialization
	{
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
				if (m != null)
				{
					return m;
				}
			}
			return null;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
					{
						yield return f;
					}
				}
			}
		}

		/// <summary>
		/// Unity's serializer leaves no serialized field of a [Serializable] class null: it makes each
		/// one, to a depth of 7, and makes arrays and lists empty. UnityEngine.Object references stay
		/// null.
		/// </summary>
		internal static void FillSerializedFields(object target, int depth)
		{
			if (depth > 7)
			{
				return;
			}
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type type = f.FieldType;
				if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(type))
				{
					continue;
				}
				if (type.IsArray)
				{
					f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					f.SetValue(target, Activator.CreateInstance(type));
				}
				else if (type.IsClass && !type.IsAbstract && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false))
				{
					object value = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
						? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
					FillSerializedFields(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}
	}
}
