// A plain stand-in for the Unity engine (UnityEngine): input, time, the log, assets and saved preferences, with only the
// members that the game's scripts call. Host.cs feeds the input and the assets.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class Input {
		internal static bool down;
		internal static bool up;

		public static Vector3 mousePosition { get; internal set; }

		// True for the one frame in which the host reports that touch.
		public static bool GetMouseButtonDown (int button) {
			return button == 0 && down;
		}

		public static bool GetMouseButtonUp (int button) {
			return button == 0 && up;
		}
	}

	public static class Time {
		public static float time { get; internal set; }
	}

	public static class Debug {
		public static void Log (object message) {
			System.Console.Error.WriteLine (message);
		}
	}

	public static class Resources {
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object> ();

		// The asset that the host holds under that path, or null.
		public static Object Load (string path) {
			Object asset;
			assets.TryGetValue (path, out asset);
			return asset;
		}

		public static Object Load (string path, System.Type systemTypeInstance) {
			Object asset = Load (path);
			return systemTypeInstance.IsInstanceOfType (asset) ? asset : null;
		}
	}

	// Kept in a plain file (Host.PrefsFile), one "key<TAB>value" a line.
	public static class PlayerPrefs {
		internal static string path = "PlayerPrefs.prefs";
		internal static Dictionary<string, int> values;

		static Dictionary<string, int> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, int> ();
					foreach (string line in File.Exists (path) ? File.ReadAllLines (path) : new string[0]) {
						string[] pair = line.Split ('\t');
						values [pair [0]] = int.Parse (pair [1]);
					}
				}
				return values;
			}
		}

		public static int GetInt (string key, int defaultValue = 0) {
			int value;
			return Values.TryGetValue (key, out value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value) {
			Values [key] = value;
		}

		public static void Save () {
			File.WriteAllLines (path, Values.Select (pair => pair.Key + "\t" + pair.Value));
		}
	}
}
