// Stand-in for Unity's Material and Shader (headless): a material keeps its shader and the values
// set on it (floats, colours, textures by property name); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		Material() { name = ""; }

		public Material(Shader shader) : this() { this.shader = shader; }

		public Material(Material source) : this()
		{
			if (source == null) return;
			name = source.name;
			shader = source.shader;
			foreach (var p in source._floats) _floats[p.Key] = p.Value;
			foreach (var p in source._colors) _colors[p.Key] = p.Value;
			foreach (var p in source._textures) _textures[p.Key] = p.Value;
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return _floats.TryGetValue(propertyName, out v) ? v : 0f; }
		public void SetColor(string propertyName, Color value) { _colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color v; return _colors.TryGetValue(propertyName, out v) ? v : Color.white; }
		public void SetTexture(string propertyName, Texture value) { _textures[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture v; return _textures.TryGetValue(propertyName, out v) ? v : null; }
	}

	public sealed class Shader : Object
	{
		Shader() { }

		/// <summary>
		/// Any name gives a new shader in this stub, while Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
}
