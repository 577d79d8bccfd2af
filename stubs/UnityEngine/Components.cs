// A plain stand-in for the Unity engine (UnityEngine): the built-in components that the game's scripts use, with only the
// members they call. Drawing and sound are not rebuilt: renderers, text, animators and audio keep what they are given.
using System.Collections.Generic;

namespace UnityEngine {
	// No rotation or scale passes down the hierarchy: a child's position is its parent's plus its localPosition.
	public class Transform : Component {
		public Transform parent;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation;

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}
	}

	// An orthographic camera: a screen pixel maps to the world by the camera's position, orthographicSize and size in pixels.
	public class Camera : Component {
		public float orthographicSize = 5f;
		public int pixelWidth = 720;
		public int pixelHeight = 1280;

		public static Camera main {
			get { return FindObjectOfType<Camera> (); }
		}

		public Vector3 ScreenToWorldPoint (Vector3 position) {
			float unit = 2f * orthographicSize / pixelHeight;
			return transform.position + new Vector3 ((position.x - pixelWidth / 2f) * unit, (position.y - pixelHeight / 2f) * unit, position.z);
		}

		public Ray ScreenPointToRay (Vector3 position) {
			return new Ray { origin = ScreenToWorldPoint (position) };
		}
	}

	public class Sprite : Object {
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TextMesh : Component {
		public string text;
	}

	public class Animator : Component {
		Dictionary<string, bool> bools;

		public void SetBool (string name, bool value) {
			(bools ??= new Dictionary<string, bool> ()) [name] = value;
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play () {
			isPlaying = clip != null;
		}

		public void PlayOneShot (AudioClip clip) {
			isPlaying |= clip != null;
		}
	}

	// Its size is in world units, centred on the object's position plus offset.
	public class BoxCollider2D : Component {
		public Vector2 offset;
		public Vector2 size = new Vector2 (1f, 1f);
	}

	public struct RaycastHit2D {
		public BoxCollider2D collider;
	}

	public static class Physics2D {
		// A hit for each active box collider that holds the origin; the direction is not followed.
		public static RaycastHit2D[] RaycastAll (Vector2 origin, Vector2 direction) {
			List<RaycastHit2D> hits = new List<RaycastHit2D> ();
			foreach (GameObject obj in Host.scene) {
				foreach (Component component in obj.components) {
					BoxCollider2D box = component as BoxCollider2D;
					if (obj.activeSelf && box != null
						&& System.Math.Abs (origin.x - box.transform.position.x - box.offset.x) <= box.size.x / 2f
						&& System.Math.Abs (origin.y - box.transform.position.y - box.offset.y) <= box.size.y / 2f) {
						hits.Add (new RaycastHit2D { collider = box });
					}
				}
			}
			return hits.ToArray ();
		}
	}
}
