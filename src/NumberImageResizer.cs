/*
 * After pixel-perfect sizing, each digit sprite is passed through Resizer.ResizeAspect with
 * maxSize and set to the truncated whole-pixel result.
 */
using UnityEngine;

public class NumberImageResizer : NumberImage {

	[SerializeField] private Vector2 maxSize;

	protected override void ResizeNumberImage(UISprite numSprite)
	{
		numSprite.MakePixelPerfect();

		// 数字をサイズに合わせてリサイズ
		// pixel perfectしたサイズを取得
		Vector2 numSize = new Vector2(numSprite.width, numSprite.height);
		Vector2 resizedNumSize = Resizer.ResizeAspect(numSize, maxSize, false);
		numSprite.width = (int)resizedNumSize.x;
		numSprite.height = (int)resizedNumSize.y;
	}


}
