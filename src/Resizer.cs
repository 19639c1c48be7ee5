/*
 * Size helpers.
 */
using UnityEngine;

public static class Resizer
{
	/// <summary>
	/// Scales size, keeping its aspect ratio, to the largest size that fits in maxSize. Unless
	/// enlarge is set, a size that already fits is left as it is.
	/// </summary>
	public static Vector2 ResizeAspect(Vector2 size, Vector2 maxSize, bool enlarge)
	{
		float scale = Mathf.Min(maxSize.x / size.x, maxSize.y / size.y);
		if (!enlarge && scale > 1f)
		{
			scale = 1f;
		}
		return size * scale;
	}
}
