// Stand-in for NGUI's UIWidget (headless): keeps colour, alpha, depth, size and pivot; draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	public Pivot pivot = Pivot.Center;
	// Width divided by height, taken when keepAspectRatio is turned on.
	public float aspectRatio = 1f;

	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mDepth;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] AspectRatioSource mKeepAspectRatio = AspectRatioSource.Free;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value); }
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	public AspectRatioSource keepAspectRatio
	{
		get { return mKeepAspectRatio; }
		set
		{
			mKeepAspectRatio = value;
			if (value != AspectRatioSource.Free) aspectRatio = (float)mWidth / mHeight;
		}
	}

	// The panel that draws this widget: the nearest one up the hierarchy.
	public UIPanel panel
	{
		get { return NGUITools.FindInParents<UIPanel>(gameObject); }
	}

	// Sizes below 2 pixels are raised to 2; a kept aspect ratio makes one side follow the other.
	public void SetDimensions(int w, int h)
	{
		mWidth = Mathf.Max(w, 2);
		mHeight = Mathf.Max(h, 2);
		if (mKeepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.Max(Mathf.RoundToInt(mHeight * aspectRatio), 2);
		else if (mKeepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.Max(Mathf.RoundToInt(mWidth / aspectRatio), 2);
	}

	// Snaps the widget to whole pixels; widgets that know their art's size also take it.
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		transform.localPosition = pos;
	}

	// The widget's rectangle in its own space, placed around the transform by the pivot.
	public Vector3[] localCorners
	{
		get
		{
			float px = (pivot == Pivot.TopLeft || pivot == Pivot.Left || pivot == Pivot.BottomLeft) ? 0f :
				(pivot == Pivot.TopRight || pivot == Pivot.Right || pivot == Pivot.BottomRight) ? 1f : 0.5f;
			float py = (pivot == Pivot.BottomLeft || pivot == Pivot.Bottom || pivot == Pivot.BottomRight) ? 0f :
				(pivot == Pivot.TopLeft || pivot == Pivot.Top || pivot == Pivot.TopRight) ? 1f : 0.5f;
			float x0 = -px * mWidth, y0 = -py * mHeight;
			float x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}
}
