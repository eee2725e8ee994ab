// Stand-in for the Unity engine, which no registry serves: the scene's objects and components and
// the value types, holding only what the game calls. Engine.cs plays the scene.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceID;
		int instanceID = ++lastInstanceID;
		internal bool isDestroyed;
		public string name;

		public int GetInstanceID ()
		{
			return instanceID;
		}

		// As in Unity, a destroyed object counts as null.
		static bool isNull (Object obj)
		{
			return (object)obj == null || obj.isDestroyed;
		}

		public static bool operator == (Object a, Object b)
		{
			if ((object)a == null || (object)b == null) {
				return isNull (a) && isNull (b);
			}
			return (object)a == (object)b;
		}

		public static bool operator != (Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool (Object obj)
		{
			return !isNull (obj);
		}

		public override bool Equals (object other)
		{
			return (object)this == other;
		}

		public override int GetHashCode ()
		{
			return instanceID;
		}

		internal Object Clone ()
		{
			Object copy = (Object)MemberwiseClone ();
			copy.instanceID = ++lastInstanceID;
			return copy;
		}

		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation)
		{
			// The rotation argument is ignored in this stub, whereas Unity gives the copy that
			// rotation.
			return Engine.Instantiate (original, position);
		}

		// The object goes at the end of the current step.
		public static void Destroy (GameObject obj)
		{
			Engine.destroyQueue.Add (obj);
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		internal bool activeSelf = true;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name = "GameObject")
		{
			this.name = name;
			transform = new Transform ();
			transform.gameObject = this;
			components.Add (transform);
			Engine.objects.Add (this);
		}

		public Transform transform { get; private set; }

		public bool activeInHierarchy {
			get { return activeSelf && !isDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value)
		{
			// Only the flag changes here. Unlike Unity, switching on sends no Awake or OnEnable,
			// and switching off sends no OnDisable. A behaviour added while inactive is never
			// awoken, though Engine.Run still starts it.
			activeSelf = value;
		}

		public T AddComponent<T> () where T : Component, new ()
		{
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			if (activeInHierarchy) {
				Engine.Awake (component);
			}
			return component;
		}

		public T GetComponent<T> () where T : class
		{
			foreach (Component component in components) {
				if (component is T found && !component.isDestroyed) {
					return found;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T> () where T : class
		{
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void Invoke (string methodName, float time)
		{
			Engine.invokes.Add (new Engine.Invocation { target = this, methodName = methodName, time = Engine.time + time });
		}

		public void CancelInvoke ()
		{
			Engine.invokes.RemoveAll (invocation => (object)invocation.target == this);
		}

		public void CancelInvoke (string methodName)
		{
			Engine.invokes.RemoveAll (invocation => (object)invocation.target == this && invocation.methodName == methodName);
		}
	}

	/// <summary>
	/// Position, z rotation and scale, each relative to the parent.
	/// </summary>
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		/// <summary>
		/// Only a z angle is kept, unlike Unity's full 3D rotation.
		/// </summary>
		internal float localAngle;
		internal Transform parent;
		internal List<Transform> children = new List<Transform> ();

		float angle {
			get { return (parent == null ? 0f : parent.angle) + localAngle; }
		}

		internal Vector3 lossyScale {
			get { return parent == null ? localScale : Multiply (parent.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + Rotate (Multiply (parent.lossyScale, localPosition), parent.angle); }
			set { localPosition = parent == null ? value : Divide (Rotate (value - parent.position, -parent.angle), parent.lossyScale); }
		}

		public Vector3 eulerAngles {
			get { return new Vector3 (0f, 0f, (angle % 360f + 360f) % 360f); }
			set { localAngle = value.z - (parent == null ? 0f : parent.angle); }
		}

		public Vector3 up {
			get { return Rotate (new Vector3 (0f, 1f, 0f), angle); }
		}

		// Keeps the world position, rotation and scale.
		public void SetParent (Transform newParent)
		{
			Vector3 worldPosition = position;
			Vector3 worldScale = lossyScale;
			float worldAngle = angle;
			if (parent != null) {
				parent.children.Remove (this);
			}
			parent = newParent;
			if (parent != null) {
				parent.children.Add (this);
			}
			position = worldPosition;
			eulerAngles = new Vector3 (0f, 0f, worldAngle);
			localScale = parent == null ? worldScale : Divide (worldScale, parent.lossyScale);
		}

		public Transform GetChild (int index)
		{
			return children [index];
		}

		static Vector3 Rotate (Vector3 v, float degrees)
		{
			double radians = degrees * System.Math.PI / 180.0;
			float cos = (float)System.Math.Cos (radians), sin = (float)System.Math.Sin (radians);
			return new Vector3 (v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
		}

		static Vector3 Multiply (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		}

		// A zero scale leaves the local value at zero.
		static Vector3 Divide (Vector3 a, Vector3 b)
		{
			return new Vector3 (b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		/// <summary>
		/// Color is a field here, so iTween's color.a assignment changes the renderer's colour in
		/// place; in Unity, SpriteRenderer.color is a property, and that assignment does not
		/// compile.
		/// </summary>
		public Color color = new Color (1f, 1f, 1f, 1f);
	}

	public class Sprite : Object
	{
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 one {
			get { return new Vector3 (1f, 1f, 1f); }
		}

		public static Vector3 right {
			get { return new Vector3 (1f, 0f, 0f); }
		}

		public float magnitude {
			get { return (float)System.Math.Sqrt (x * x + y * y + z * z); }
		}

		public Vector3 normalized {
			get { return magnitude > 1e-5f ? this * (1f / magnitude) : new Vector3 (0f, 0f, 0f); }
		}

		public static Vector3 operator + (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator * (Vector3 a, float d)
		{
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * System.Math.Clamp (t, 0f, 1f);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector2 (Vector3 v)
		{
			return new Vector2 (v.x, v.y);
		}

		public static implicit operator Vector3 (Vector2 v)
		{
			return new Vector3 (v.x, v.y, 0f);
		}

		// The unsigned angle in degrees.
		public static float Angle (Vector2 from, Vector2 to)
		{
			double lengths = System.Math.Sqrt ((from.x * from.x + from.y * from.y) * (to.x * to.x + to.y * to.y));
			if (lengths < 1e-15) {
				return 0f;
			}
			double cos = System.Math.Clamp ((from.x * to.x + from.y * to.y) / lengths, -1.0, 1.0);
			return (float)(System.Math.Acos (cos) * 180.0 / System.Math.PI);
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity {
			get { return new Quaternion (); }
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int (LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask (int value)
		{
			return new LayerMask { value = value };
		}
	}
}
