// A plain stand-in for Unity's engine, not Unity: meshes, renderers, materials, textures and the
// camera, kept as data; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public struct CombineInstance {
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class Mesh : Object {
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];
		public Bounds bounds;
		public bool isDynamic;

		public Mesh() { name = ""; }

		// Like Unity, the getters hand out copies.
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
		/// <summary>
		/// Setting triangles here leaves bounds as they were, unlike Unity, which recalculates the
		/// bounding volume when triangles are assigned.
		/// </summary>
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
		public int vertexCount { get { return m_Vertices.Length; } }

		public void Clear() {
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0];
			m_Colors = new Color[0]; m_Triangles = new int[0];
		}
		public void MarkDynamic() { isDynamic = true; }

		public void RecalculateBounds() {
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>Each vertex gets the normalised sum of the normals of the triangles it is in.</summary>
		public void RecalculateNormals() {
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3) {
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += face; n[b] += face; n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		/// <summary>Appends every mesh into this one, moved by its matrix when useMatrices is set.</summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) {
			// mergeSubMeshes is ignored, so every instance lands in one triangle list; when it is
			// false, Unity keeps a submesh per instance.
			List<Vector3> verts = new List<Vector3>(), normals = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Color> colors = new List<Color>();
			List<int> tris = new List<int>();
			foreach (CombineInstance ci in combine) {
				if (ci.mesh == null) continue;
				Matrix4x4 m = useMatrices ? ci.transform : Matrix4x4.identity;
				int start = verts.Count;
				foreach (Vector3 v in ci.mesh.m_Vertices) verts.Add(m.MultiplyPoint3x4(v));
				foreach (Vector3 v in ci.mesh.m_Normals) normals.Add(m.MultiplyVector(v).normalized);
				uvs.AddRange(ci.mesh.m_Uv);
				colors.AddRange(ci.mesh.m_Colors);
				foreach (int t in ci.mesh.m_Triangles) tris.Add(start + t);
			}
			m_Vertices = verts.ToArray();
			m_Normals = normals.Count == verts.Count ? normals.ToArray() : new Vector3[0];
			m_Uv = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0];
			m_Colors = colors.Count == verts.Count ? colors.ToArray() : new Color[0];
			m_Triangles = tris.ToArray();
			RecalculateBounds();
		}
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Renderer : Component {
		public Material sharedMaterial;
		public bool castShadows = true;
		public bool receiveShadows = true;

		/// <summary>The world box around the mesh of this object's MeshFilter.</summary>
		public Bounds bounds {
			get {
				MeshFilter mf = GetComponent<MeshFilter>();
				if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				return Collider.TransformBounds(transform.localToWorldMatrix, mf.sharedMesh.bounds);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object {
		/// <summary>
		/// Any name gives a new Shader here, unlike Unity, which returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }

		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
	}

	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object {
		public TextureWrapMode wrapMode;
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture {
		readonly int w, h;
		readonly Color[] pixels;

		public Texture2D(int width, int height) {
			w = width; h = height;
			pixels = new Color[width * height];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		public void SetPixel(int x, int y, Color color) {
			if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color;
		}
		/// <summary>Out-of-range coordinates clamp or wrap as wrapMode says.</summary>
		public Color GetPixel(int x, int y) {
			if (wrapMode == TextureWrapMode.Clamp) {
				x = Mathf.Clamp(x, 0, w - 1);
				y = Mathf.Clamp(y, 0, h - 1);
			} else {
				x = ((x % w) + w) % w;
				y = ((y % h) + h) % h;
			}
			return pixels[y * w + x];
		}
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		/// <summary>
		/// This does nothing because SetPixel already writes the pixel array, whereas Unity needs
		/// Apply to upload the changes to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Sprite : Object { }

	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (Component c in PlayerLoop.components)
					if (c is Camera cam && cam.enabled && !cam.destroyed && cam.gameObject.activeInHierarchy && cam.tag == "MainCamera") return cam;
				return null;
			}
		}

		Vector3 ViewDirection(Vector3 screen) {
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = (2f * screen.x / Screen.width - 1f) * t * aspect;
			float y = (2f * screen.y / Screen.height - 1f) * t;
			return new Vector3(x, y, 1f);
		}

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 dir = transform.rotation * ViewDirection(position);
			return new Ray(transform.position, dir);
		}

		/// <summary>The point at position.z in front of the camera under the screen point.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			return transform.position + transform.rotation * (ViewDirection(position) * position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Mathf.Abs(local.z) < 1e-6f) return new Vector3(0, 0, local.z);
			float x = local.x / local.z / (t * aspect), y = local.y / local.z / t;
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
		}
	}

	public static class Gizmos {
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
