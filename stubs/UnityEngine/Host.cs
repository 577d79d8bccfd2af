// Not part of Unity: the host's side of this stand-in for the Unity engine, which Unity's player does for a real game:
// it holds the scene and the assets, and runs the frames with the player's touch.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		internal static List<GameObject> scene = new List<GameObject> ();
		internal static List<Coroutine> coroutines = new List<Coroutine> ();
		internal static List<Object> doomed = new List<Object> ();
		internal static int frameCount;

		// The file that PlayerPrefs keeps; setting it reads that file anew.
		public static string PrefsFile {
			set {
				PlayerPrefs.path = value;
				PlayerPrefs.values = null;
			}
		}

		// Adds an asset that Resources.Load finds under that path; a GameObject given here is a prefab, not in the scene.
		public static void AddAsset (string path, Object asset) {
			Resources.assets [path] = asset;
			scene.Remove (asset as GameObject);
		}

		// Runs one frame: Start once for each new script, Update for each, then the coroutines that are due, then what was destroyed goes.
		public static void Frame (float step, Vector3 mousePosition, bool down = false, bool up = false) {
			frameCount++;
			Time.time += step;
			Input.mousePosition = mousePosition;
			Input.down = down;
			Input.up = up;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
			foreach (GameObject obj in scene.ToArray ()) {
				if (obj.activeSelf) {
					behaviours.AddRange (obj.components.OfType<MonoBehaviour> ());
				}
			}
			foreach (MonoBehaviour behaviour in behaviours) {
				if (behaviour != null && !behaviour.started) {
					behaviour.started = true;
					Call (behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours) {
				if (behaviour != null) {
					Call (behaviour, "Update");
				}
			}
			foreach (Coroutine coroutine in coroutines.ToArray ()) {
				if (coroutine.owner == null) {
					coroutine.done = true;
				} else if (!coroutine.done && coroutine.Ready) {
					coroutine.Step ();
				}
			}
			coroutines.RemoveAll (coroutine => coroutine.done);
			foreach (Object obj in doomed.ToArray ()) {
				Kill (obj);
			}
			doomed.Clear ();
		}

		// Takes every object out of the scene at once.
		public static void Clear () {
			foreach (GameObject obj in scene.ToArray ()) {
				Kill (obj);
			}
			coroutines.Clear ();
			doomed.Clear ();
		}

		static void Kill (Object obj) {
			obj.destroyed = true;
			if (obj is GameObject gameObject) {
				gameObject.components.ForEach (component => component.destroyed = true);
				scene.Remove (gameObject);
			}
		}

		static void Call (MonoBehaviour behaviour, string methodName) {
			MethodInfo method = behaviour.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			method?.Invoke (behaviour, null);
		}
	}
}
