// Stand-in for NGUI's UISprite (headless): keeps the sprite name and atlas.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName;
	UIAtlas mAtlas;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}
}
