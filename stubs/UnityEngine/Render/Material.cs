// Stands in for Unity's engine (UnityEngine.Material, UnityEngine.Shader): plain: keeps the properties it is
// given, in dictionaries, and shades nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		// Every shader is found: its name is all the stand-in keeps of it.
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id))
				ids[name] = id = ids.Count + 1;
			return id;
		}

		internal static T Get<T>(Dictionary<int, object> from, int id)
		{
			object value;
			return from.TryGetValue(id, out value) && value is T ? (T)value : default(T);
		}
	}

	public partial class Material : Object
	{
		public Shader shader;
		public int renderQueue = -1;
		readonly Dictionary<int, object> props = new Dictionary<int, object>();
		internal Renderer owner;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			props = new Dictionary<int, object>(source.props);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		/// <summary>
		/// True only once the name has been set on this material, whereas Unity checks whether the
		/// material's shader declares the property.
		/// </summary>
		public bool HasProperty(string name) { return props.ContainsKey(Shader.PropertyToID(name)); }

		public void SetColor(string name, Color value) { props[Shader.PropertyToID(name)] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int id) { return props.ContainsKey(id) ? Shader.Get<Color>(props, id) : Color.white; }

		public void SetFloat(string name, float value) { props[Shader.PropertyToID(name)] = value; }
		public float GetFloat(string name) { return Shader.Get<float>(props, Shader.PropertyToID(name)); }

		public void SetVector(string name, Vector4 value) { props[Shader.PropertyToID(name)] = value; }

		public void SetTexture(string name, Texture value) { props[Shader.PropertyToID(name)] = value; }
		public Texture GetTexture(string name) { return Shader.Get<Texture>(props, Shader.PropertyToID(name)); }

		/// <summary>
		/// Offset and scale are kept under their own keys, apart from any vector set under the name
		/// plus "_ST"; in Unity both live in that one vector.
		/// </summary>
		public void SetTextureOffset(string name, Vector2 value) { props[Shader.PropertyToID(name + "_ST.offset")] = value; }
		public Vector2 GetTextureOffset(string name) { return Shader.Get<Vector2>(props, Shader.PropertyToID(name + "_ST.offset")); }
		public void SetTextureScale(string name, Vector2 value) { props[Shader.PropertyToID(name + "_ST.scale")] = value; }
	}
}
