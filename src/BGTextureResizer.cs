/*
 * Same height-driven resize for a sibling UITexture: the width is value / aspectRatio, truncated
 * to int.
 */
using UnityEngine;

public class BGTextureResizer : MonoBehaviour
{
	public int Height
	{
		set
		{
			var sprite = GetComponent<UITexture>();
			sprite.MakePixelPerfect();
			sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			var width = (int)(value / sprite.aspectRatio);
			sprite.SetDimensions(width, value);
		}
	}
}
