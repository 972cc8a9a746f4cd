// Stands in for the Unity engine's rendering objects: Renderer, MeshRenderer, MeshFilter, Mesh, Material and
// Shader. They keep the values they are given; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool _enabled = true;
		private Material[] _materials = new Material[0];

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		public Material material
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				if (_materials.Length == 0)
					_materials = new Material[1];
				_materials[0] = value;
			}
		}

		public Material[] materials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		private Mesh _sharedMesh;

		public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; } }

		// The filter's mesh, made on first use when it has none.
		public Mesh mesh
		{
			get
			{
				if (_sharedMesh == null)
					_sharedMesh = new Mesh();
				return _sharedMesh;
			}
		}
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}
	}

	public sealed class Material : Object
	{
		public Material(string contents)
		{
			shader = new Shader(contents);
			color = Color.white;
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			color = Color.white;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
		}

		public Shader shader { get; set; }
		public Color color { get; set; }
		public Texture mainTexture { get; set; }
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Color> _globalColors = new Dictionary<string, Color>();

		// A shader of the given name or source (a Material made from shader text).
		internal Shader(string name)
		{
			this.name = name;
		}

		// No shader is compiled, so each runs.
		public bool isSupported { get { return true; } }

		public static void SetGlobalColor(string propertyName, Color color)
		{
			_globalColors[propertyName] = color;
		}
	}
}
