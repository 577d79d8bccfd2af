// A plain stand-in for the Unity engine (UnityEngine): objects, components and coroutines, with only the members
// that the game's scripts call. It is not Unity; Host.cs runs its frames.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator == (Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : (object)a == (object)b;
		}

		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals (object other) {
			return base.Equals (other);
		}

		public override int GetHashCode () {
			return base.GetHashCode ();
		}

		// The object goes away at the end of the frame.
		public static void Destroy (Object obj) {
			Host.doomed.Add (obj);
		}

		public static void DestroyObject (Object obj) {
			Destroy (obj);
		}

		// Copies a GameObject with its components; a field that points at the original or one of its components points at the copy's.
		public static Object Instantiate (Object original) {
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject (source.name + "(Clone)");
			Dictionary<object, object> map = new Dictionary<object, object> { { source, copy } };
			copy.components.Clear ();
			foreach (Component component in source.components) {
				Component clone = component.Clone ();
				map [component] = clone;
				copy.components.Add (clone);
			}
			foreach (Component clone in copy.components) {
				for (System.Type type = clone.GetType (); type != null; type = type.BaseType) {
					foreach (FieldInfo field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object value = field.GetValue (clone);
						if (value != null && map.ContainsKey (value)) {
							field.SetValue (clone, map [value]);
						}
					}
				}
			}
			return copy;
		}

		public static T FindObjectOfType<T> () where T : Object {
			foreach (GameObject obj in Host.scene) {
				T found = obj.activeSelf ? obj.GetComponent<T> () : null;
				if (found != null) {
					return found;
				}
			}
			return null;
		}
	}

	public enum SendMessageOptions {
		DontRequireReceiver,
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();

		public bool activeSelf { get; private set; } = true;

		public Transform transform {
			get { return GetComponent<Transform> (); }
		}

		public GameObject (string name = "New Game Object") {
			this.name = name;
			AddComponent<Transform> ();
			Host.scene.Add (this);
		}

		public T AddComponent<T> () where T : Component {
			T component = System.Activator.CreateInstance<T> ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () {
			foreach (Component component in components) {
				if (component is T found) {
					return found;
				}
			}
			return default (T);
		}

		public void SetActive (bool value) {
			activeSelf = value;
		}

		// Calls the method of that name on each script of the object, with the value where the method takes one.
		public void SendMessage (string methodName, object value, SendMessageOptions options) {
			foreach (Component component in components.ToArray ()) {
				MethodInfo method = component.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method != null) {
					method.Invoke (component, method.GetParameters ().Length == 0 ? null : new object[] { value });
				}
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}

		internal Component Clone () {
			return (Component)MemberwiseClone ();
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		// Runs the routine to its first yield at once; Host.cs resumes it in later frames.
		public Coroutine StartCoroutine (IEnumerator routine) {
			Coroutine coroutine = new Coroutine { routine = routine, owner = this };
			coroutine.Step ();
			if (!coroutine.done) {
				Host.coroutines.Add (coroutine);
			}
			return coroutine;
		}
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		int frame;
		float wakeAt;
		Coroutine waitFor;

		// yield return null: the next frame; WaitForSeconds: that much game time later; a Coroutine: once it has ended.
		internal bool Ready {
			get { return waitFor != null ? waitFor.done : frame < Host.frameCount && Time.time >= wakeAt; }
		}

		internal void Step () {
			frame = Host.frameCount;
			done = !routine.MoveNext ();
			waitFor = done ? null : routine.Current as Coroutine;
			wakeAt = !done && routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}
}
