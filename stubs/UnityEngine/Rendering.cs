// Stand-in for Unity's renderers and art (UnityEngine): Renderer kinds, Material, Shader, Texture2D, Mesh, Light, particles, Font; they keep their values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine {

	public class Shader : Object {
		internal Shader () {}
		/// <summary>
		/// Always returns a new Shader carrying the given name, unlike Unity, which returns null
		/// when no shader of that name exists.
		/// </summary>
		public static Shader Find (string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		internal Renderer owner;
		public Shader shader;
		public Vector2 mainTextureScale = Vector2.one;

		internal Material () { color = Color.white; }
		public Material (Shader shader) : this() { this.shader = shader; }
		public Material (Material source) {
			name = source.name;
			shader = source.shader;
			mainTextureScale = source.mainTextureScale;
			props = new Dictionary<string, object>(source.props);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor (string propertyName, Color color) { props[propertyName] = color; }
		public Color GetColor (string propertyName) { object v; return props.TryGetValue(propertyName, out v) && v is Color ? (Color)v : new Color(0f, 0f, 0f, 0f); }
		public void SetFloat (string propertyName, float value) { props[propertyName] = value; }
		public float GetFloat (string propertyName) { object v; return props.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f; }
		public void SetTexture (string propertyName, Texture texture) { props[propertyName] = texture; }
		public Texture GetTexture (string propertyName) { object v; return props.TryGetValue(propertyName, out v) ? v as Texture : null; }
		protected override Object CloneMemberwise () { return new Material(this); }
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];

		public Material sharedMaterial {
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
		}
		// like Unity, the first use gives this renderer its own copy of the material
		public Material material {
			get {
				Material m = sharedMaterial;
				if (m == null) m = new Material();
				if (m.owner != this) { m = new Material(m); m.owner = this; sharedMaterial = m; }
				return m;
			}
			set { sharedMaterial = value; }
		}
		public Material[] materials {
			get {
				for (int i = 0; i < sharedMaterials.Length; i++) {
					Material m = sharedMaterials[i] ?? new Material();
					if (m.owner != this) { m = new Material(m); m.owner = this; sharedMaterials[i] = m; }
				}
				return (Material[])sharedMaterials.Clone();
			}
			set { sharedMaterials = (Material[])value.Clone(); }
		}
	}

	public class MeshRenderer : Renderer {}

	public class TrailRenderer : Renderer {
		public float time = 5f, startWidth = 1f, endWidth = 1f;
	}

	public class ParticleSystemRenderer : Renderer {}

	public class LineRenderer : Renderer {
		Vector3[] positions = new Vector3[2];
		internal Color startColor = Color.white, endColor = Color.white;
		internal float startWidth = 1f, endWidth = 1f;

		public void SetPosition (int index, Vector3 position) { positions[index] = position; }
		public void SetColors (Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth (float start, float end) { startWidth = start; endWidth = end; }
	}

	public class Texture : Object {
		internal int m_width, m_height;
		internal Texture () {}
		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public class Texture2D : Texture {
		Color[] pixels;
		public TextureFormat format = TextureFormat.ARGB32;

		internal Texture2D () : this(2, 2) {}
		public Texture2D (int width, int height) {
			m_width = width;
			m_height = height;
			pixels = new Color[width * height];
		}
		public Texture2D (int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

		public void SetPixel (int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) pixels[y * m_width + x] = color; }
		public Color GetPixel (int x, int y) {
			x = Mathf.Clamp(x, 0, m_width - 1);
			y = Mathf.Clamp(y, 0, m_height - 1);
			return pixels[y * m_width + x];
		}
		/// <summary>
		/// Does nothing in this stub; in Unity, Apply uploads the pixel changes to the GPU.
		/// </summary>
		public void Apply () {}
		/// <summary>
		/// Ignores the data and always returns false, whereas Unity decodes PNG or JPG bytes into
		/// this texture and returns true on success.
		/// </summary>
		public bool LoadImage (byte[] data) { return false; }
		protected override Object CloneMemberwise () {
			Texture2D t = (Texture2D)base.CloneMemberwise();
			t.pixels = (Color[])pixels.Clone();
			return t;
		}
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		public Mesh () {}
		internal Vector3 Center {
			get {
				if (vertices.Length == 0) return Vector3.zero;
				Vector3 lo = vertices[0], hi = vertices[0];
				foreach (Vector3 v in vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
				return (lo + hi) * 0.5f;
			}
		}
		internal float Radius {
			get {
				if (vertices.Length == 0) return 0.5f;
				Vector3 c = Center;
				float r = 0f;
				foreach (Vector3 v in vertices) r = Mathf.Max(r, (v - c).magnitude);
				return r;
			}
		}
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
		public Mesh mesh {
			// Returns the shared mesh itself, creating an empty one when there is none, whereas
			// Unity gives this filter its own copy on first use. Edits made through mesh here
			// therefore reach every filter that shares that mesh.
			get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Flare : Object {}

	public class Light : Behaviour {
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float range = 10f;
		public Flare flare;
	}

	public class ParticleEmitter : Component {
		public bool enabled = true;
		public bool emit = true;
		public Vector3 worldVelocity;
	}

	public class EllipsoidParticleEmitter : ParticleEmitter {}

	public class ParticleSystem : Component {}

	public class Font : Object {
		internal Font () {}
	}
}
