// A plain stand-in for the Unity engine (UnityEngine): its value types and math, with only the members that the game's scripts call.
namespace UnityEngine {
	public struct Vector2 {
		public float x;
		public float y;

		public static readonly Vector2 zero = new Vector2 (0f, 0f);

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector2 (Vector3 v) {
			return new Vector2 (v.x, v.y);
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public static readonly Vector3 one = new Vector3 (1f, 1f, 1f);

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b) {
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}
	}

	public struct Quaternion {
		/// <summary>
		/// This stub's Quaternion has no components, so identity is an empty default value, unlike
		/// Unity, where identity is the no-rotation quaternion (0, 0, 0, 1).
		/// </summary>
		public static readonly Quaternion identity;
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public static readonly Color white = new Color (1f, 1f, 1f, 1f);

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Ray {
		public Vector3 origin;
	}

	public static class Mathf {
		public static float Floor (float f) {
			return (float)System.Math.Floor (f);
		}
	}

	public static class Random {
		static readonly System.Random random = new System.Random ();

		// max is excluded.
		public static int Range (int min, int max) {
			return random.Next (min, max);
		}
	}
}
