// Stand-in for NGUI's UITexture (headless): keeps its texture; pixel-perfect takes the texture's size.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null) SetDimensions(mTexture.width, mTexture.height);
	}
}
