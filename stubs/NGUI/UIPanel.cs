// Stand-in for NGUI's UIPanel (headless): keeps alpha, depth and the clip offset a scrolled panel moves by.
using UnityEngine;

public class UIPanel : UIRect
{
	// Centre of the visible area in the panel's space; moving the panel moves this the other way.
	public Vector2 clipOffset;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}
}
