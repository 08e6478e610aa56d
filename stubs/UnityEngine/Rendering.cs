// Stand-in of Unity's drawing types: Texture2D, Sprite, Material, Shader, Renderer, SpriteRenderer, LineRenderer, HingeJoint; they only keep what is set (engine stand-in; see README)
using System;

namespace UnityEngine {
	public enum TextureFormat { ARGB32 = 5 }

	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture {
		internal byte[] data;     // the image file's bytes, from WWW.LoadImageIntoTexture
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// format and mipChain are ignored here; Unity's texture keeps them.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		/// <summary>
		/// rect, pivot and pixelsPerUnit are dropped; Unity's sprite keeps them.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			new Sprite { texture = texture, name = texture?.name ?? "" };
	}

	public class Shader : Object {
		/// <summary>
		/// Always returns a new shader, where Unity returns null for a name it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object {
		Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			if (source == null) throw new ArgumentNullException(nameof(source));
			name = source.name; shader = source.shader; color = source.color; mainTexture = source.mainTexture;
		}
	}

	public class Renderer : Component {
		Material shared;
		[NonSerialized] bool own;
		public bool enabled = true;
		public int sortingOrder;
		// like Unity, reading material gives this renderer its own copy of the shared one
		public Material material {
			get {
				if (!own && shared != null) { shared = new Material(shared) { name = shared.name + " (Instance)" }; own = true; }
				return shared;
			}
			set { shared = value; own = false; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
	}

	public class LineRenderer : Renderer {
		Vector3[] points = new Vector3[2];
		public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
		public void SetPosition(int index, Vector3 position) => points[index] = position;
		public Vector3 GetPosition(int index) => points[index];
	}

	public struct JointSpring {
		public float spring, damper, targetPosition;
	}

	public class HingeJoint : Component {
		public JointSpring spring { get; set; }
	}
}
