// Stand-in for Unity's Texture, Texture2D and RenderTexture (headless): sizes and settings only,
// no pixels. PackTextures lays the textures out in rows and gives each one's rect in the atlas (0..1).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		internal int _width, _height;

		public int width { get { return _width; } }
		public int height { get { return _height; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { _width = width; _height = height; name = ""; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }


		// No pixels are kept: reading from the screen or a render target and uploading change nothing.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			var places = new List<Rect>();
			int x = 0, y = 0, row = 0, w = 0;
			foreach (var t in textures)
			{
				int tw = t == null ? 0 : t.width, th = t == null ? 0 : t.height;
				if (x > 0 && x + tw > maximumAtlasSize) { x = 0; y += row + padding; row = 0; }
				places.Add(new Rect(x, y, tw, th));
				x += tw + padding;
				if (th > row) row = th;
				if (x - padding > w) w = x - padding;
			}
			_width = Mathf.Max(w, 1);
			_height = Mathf.Max(y + row, 1);
			var rects = places.ToArray();
			for (int i = 0; i < rects.Length; i++)
				rects[i] = new Rect(rects[i].x / _width, rects[i].y / _height, rects[i].width / _width, rects[i].height / _height);
			return rects;
		}
	}

	public class RenderTexture : Texture
	{
		bool _created;

		public RenderTexture(int width, int height, int depth) { _width = width; _height = height; name = ""; }

		public static RenderTexture active { get; set; }

		public bool Create() { _created = true; return true; }
		public bool IsCreated() { return _created; }
	}
}
