// Stand-in for the Unity engine's player loop, 2D physics and statics (Time, Random, Physics2D,
// Gizmos), which no registry serves. Engine.Run plays the scene in fixed steps of 0.02 s.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour target;
			public string methodName;
			public float time;
		}

		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<Invocation> invokes = new List<Invocation> ();
		internal static List<GameObject> destroyQueue = new List<GameObject> ();
		static HashSet<(int, int)> contacts = new HashSet<(int, int)> ();
		static Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo> ();
		static int steps;

		internal static float time {
			get { return steps * Time.deltaTime; }
		}

		public static void Clear ()
		{
			objects.Clear ();
			invokes.Clear ();
			destroyQueue.Clear ();
			contacts.Clear ();
			steps = 0;
		}

		// Each step: Start of new behaviours, FixedUpdate, contacts, Update, the Invokes that are
		// due, then the objects destroyed during the step go.
		public static void Run (float seconds)
		{
			// Each step runs exactly one FixedUpdate and one Update, unlike Unity, where
			// FixedUpdate keeps its own timestep and may run zero or several times per frame.
			for (int i = (int)System.Math.Round (seconds / Time.deltaTime); i > 0; i--) {
				foreach (MonoBehaviour behaviour in Live<MonoBehaviour> ()) {
					if (!behaviour.started && IsLive (behaviour)) {
						behaviour.started = true;
						Send (behaviour, "Start");
					}
				}
				SendToAll ("FixedUpdate");
				Contacts ();
				SendToAll ("Update");
				steps++;
				RunInvokes ();
				DestroyQueued ();
			}
		}

		internal static void Awake (Component component)
		{
			if (component is MonoBehaviour behaviour) {
				behaviour.awoken = true;
				Send (behaviour, "Awake");
			}
		}

		// Copies the object with its children and components. A field that points into the
		// original points at the same place in the copy, and the copy is active.
		internal static GameObject Instantiate (GameObject original, Vector3 position)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object> (ReferenceEqualityComparer.Instance);
			GameObject copy = Copy (original, copies);
			foreach (Object clone in copies.Values) {
				if (clone is Transform || !(clone is Component)) {
					continue;
				}
				for (System.Type type = clone.GetType (); type != typeof (Component); type = type.BaseType) {
					foreach (FieldInfo field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (field.GetValue (clone) is Object target && copies.TryGetValue (target, out Object mapped)) {
							field.SetValue (clone, mapped);
						}
					}
				}
			}
			copy.activeSelf = true;
			copy.transform.position = position;
			foreach (Object clone in copies.Values) {
				if (clone is MonoBehaviour behaviour && behaviour.gameObject.activeInHierarchy) {
					Awake (behaviour);
				}
			}
			return copy;
		}

		static GameObject Copy (GameObject original, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject (original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localAngle = original.transform.localAngle;
			copy.transform.localScale = original.transform.localScale;
			copies [original] = copy;
			copies [original.transform] = copy.transform;
			foreach (Component component in original.components) {
				if (component is Transform) {
					continue;
				}
				Component clone = (Component)component.Clone ();
				clone.gameObject = copy;
				if (clone is MonoBehaviour behaviour) {
					behaviour.awoken = false;
					behaviour.started = false;
				}
				copy.components.Add (clone);
				copies [component] = clone;
			}
			foreach (Transform child in original.transform.children) {
				Transform childCopy = Copy (child.gameObject, copies).transform;
				childCopy.parent = copy.transform;
				copy.transform.children.Add (childCopy);
			}
			return copy;
		}

		static bool IsLive (Behaviour behaviour)
		{
			return !behaviour.isDestroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		// The enabled components of type T on active objects.
		internal static List<T> Live<T> () where T : Behaviour
		{
			List<T> found = new List<T> ();
			foreach (GameObject obj in objects) {
				foreach (Component component in obj.components) {
					if (component is T live && IsLive (live)) {
						found.Add (live);
					}
				}
			}
			return found;
		}

		internal static float Radius (CircleCollider2D collider)
		{
			Vector3 scale = collider.transform.lossyScale;
			return collider.radius * System.Math.Max (System.Math.Abs (scale.x), System.Math.Abs (scale.y));
		}

		static void SendToAll (string methodName)
		{
			foreach (MonoBehaviour behaviour in Live<MonoBehaviour> ()) {
				if (behaviour.started && IsLive (behaviour)) {
					Send (behaviour, methodName);
				}
			}
		}

		internal static void Send (MonoBehaviour target, string methodName, params object[] args)
		{
			if (!methods.TryGetValue ((target.GetType (), methodName), out MethodInfo method)) {
				method = target.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.GetTypeArray (args), null);
				methods [(target.GetType (), methodName)] = method;
			}
			method?.Invoke (target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		static void SendToObject (GameObject obj, string methodName, object arg)
		{
			foreach (Component component in obj.components.ToArray ()) {
				if (component is MonoBehaviour behaviour && !behaviour.isDestroyed) {
					Send (behaviour, methodName, arg);
				}
			}
		}

		// Every pair of touching circles: triggers when either is a trigger, collisions otherwise;
		// Enter on the first step of touching, Stay after.
		static void Contacts ()
		{
			// Any touching pair gets messages here, with no Rigidbody2D needed, and colliders are
			// never pushed apart. In Unity, contact messages need a Rigidbody2D on at least one of
			// the pair, solid colliders are separated, and an Exit message ends a contact; this
			// stub never sends Exit.
			List<CircleCollider2D> colliders = Live<CircleCollider2D> ();
			HashSet<(int, int)> touching = new HashSet<(int, int)> ();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					CircleCollider2D a = colliders [i], b = colliders [j];
					if (!IsLive (a) || !IsLive (b) || a.gameObject == b.gameObject) {
						continue;
					}
					Vector3 distance = a.transform.position - b.transform.position;
					float reach = Radius (a) + Radius (b);
					if (distance.x * distance.x + distance.y * distance.y >= reach * reach) {
						continue;
					}
					touching.Add ((a.GetInstanceID (), b.GetInstanceID ()));
					bool enter = !contacts.Contains ((a.GetInstanceID (), b.GetInstanceID ()));
					if (a.isTrigger || b.isTrigger) {
						SendToObject (a.gameObject, enter ? "OnTriggerEnter2D" : "OnTriggerStay2D", b);
						SendToObject (b.gameObject, enter ? "OnTriggerEnter2D" : "OnTriggerStay2D", a);
					} else {
						SendToObject (a.gameObject, enter ? "OnCollisionEnter2D" : "OnCollisionStay2D", new Collision2D { gameObject = b.gameObject });
						SendToObject (b.gameObject, enter ? "OnCollisionEnter2D" : "OnCollisionStay2D", new Collision2D { gameObject = a.gameObject });
					}
				}
			}
			contacts = touching;
		}

		static void RunInvokes ()
		{
			while (true) {
				Invocation next = null;
				foreach (Invocation invocation in invokes) {
					if (invocation.time <= time + 0.0001f && (next == null || invocation.time < next.time)) {
						next = invocation;
					}
				}
				if (next == null) {
					return;
				}
				invokes.Remove (next);
				if (!next.target.isDestroyed) {
					Send (next.target, next.methodName);
				}
			}
		}

		static void DestroyQueued ()
		{
			while (destroyQueue.Count > 0) {
				GameObject obj = destroyQueue [0];
				destroyQueue.RemoveAt (0);
				DestroyObject (obj);
			}
		}

		static void DestroyObject (GameObject obj)
		{
			if (obj.isDestroyed) {
				return;
			}
			foreach (Transform child in obj.transform.children.ToArray ()) {
				DestroyObject (child.gameObject);
			}
			foreach (Component component in obj.components) {
				if (component is MonoBehaviour behaviour && behaviour.awoken) {
					Send (behaviour, "OnDestroy");
				}
				component.isDestroyed = true;
			}
			obj.isDestroyed = true;
			obj.transform.parent?.children.Remove (obj.transform);
			objects.Remove (obj);
		}
	}

	public static class Time
	{
		public static float deltaTime {
			// A fixed 0.02 everywhere in this stub; in Unity, inside Update it is the last frame's
			// duration, and only inside FixedUpdate is it the fixed timestep.
			get { return 0.02f; }
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random ();

		// The upper bound is left out.
		public static int Range (int min, int max)
		{
			return random.Next (min, max);
		}

		public static float Range (float min, float max)
		{
			// The upper bound is never returned here, unlike Unity's float Range, which can return
			// max.
			return min + (float)random.NextDouble () * (max - min);
		}
	}

	public static class Physics2D
	{
		// The live colliders on the mask's layers that touch the box; the angle is not used.
		public static Collider2D[] OverlapBoxAll (Vector2 point, Vector2 size, float angle, int layerMask)
		{
			List<Collider2D> found = new List<Collider2D> ();
			foreach (CircleCollider2D collider in Engine.Live<CircleCollider2D> ()) {
				Vector3 center = collider.transform.position;
				float dx = System.Math.Max (System.Math.Abs (center.x - point.x) - size.x / 2f, 0f);
				float dy = System.Math.Max (System.Math.Abs (center.y - point.y) - size.y / 2f, 0f);
				float radius = Engine.Radius (collider);
				if ((layerMask & (1 << collider.gameObject.layer)) != 0 && dx * dx + dy * dy <= radius * radius) {
					found.Add (collider);
				}
			}
			return found.ToArray ();
		}
	}

	// A renderer's part: nothing is drawn.
	public static class Gizmos
	{
		public static Color color;

		public static void DrawCube (Vector3 center, Vector3 size)
		{
		}
	}
}
