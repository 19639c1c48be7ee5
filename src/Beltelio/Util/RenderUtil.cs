/*
 * Copies the current pixels of a created RenderTexture into a new clamped ARGB32 Texture2D with no
 * mipmaps. Returns null for a null or uncreated source.
 */
using UnityEngine;

namespace Beltelio.Util
{
	public static class RenderUtil
	{
		// 静的な Texture を作成して返す
		public static Texture2D CreateStaticTexture(RenderTexture source)
		{
			if (source == null || !source.IsCreated())
				return null;

			// ReadPixels reads from RenderTexture.active, so the source is made active for the
			// copy and the previous target is restored afterwards.
			var prev = RenderTexture.active;
			RenderTexture.active = source;
			var result = new Texture2D (source.width, source.height, TextureFormat.ARGB32, false, true);
			result.wrapMode = TextureWrapMode.Clamp;
			result.ReadPixels (new Rect (0f, 0f, source.width, source.height), 0, 0);
			result.Apply ();
			RenderTexture.active = prev;

			return result;
		}
	}
}
