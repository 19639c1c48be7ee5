/*
 * Setting Height makes the sibling UISprite pixel-perfect, locks its aspect to height and sets it
 * to that height, with the width computed as value / aspectRatio and truncated.
 */
using UnityEngine;

/// <summary>
/// 背景画像をリサイズするもの
/// 特定コンポーネントの幅に合わせて
/// リサイズしていたが、今はHEIGHTに
/// 基準を変更した
/// </summary>
public class BGSpriteResizer : MonoBehaviour
{
	public int Height
	{
		set
		{
			var sprite = GetComponent<UISprite>();
			sprite.MakePixelPerfect();
			sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			var width = (int)(value / sprite.aspectRatio);
			sprite.SetDimensions(width, value);
		}
	}
}
