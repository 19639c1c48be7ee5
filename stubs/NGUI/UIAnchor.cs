// Stand-in for NGUI's UIAnchor (headless): places the object on a side or corner of the camera's view.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Camera uiCamera;
	public Side side = Side.Center;
	public bool runOnlyOnce;

	void Update()
	{
		// With no uiCamera, this stub never moves the object, whereas NGUI finds a camera for the
		// object's layer.
		if (uiCamera == null) return;

		float x = (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) ? 0f :
			(side == Side.BottomRight || side == Side.Right || side == Side.TopRight) ? 1f : 0.5f;
		float y = (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) ? 0f :
			(side == Side.TopLeft || side == Side.Top || side == Side.TopRight) ? 1f : 0.5f;

		Vector3 pos = uiCamera.ViewportToWorldPoint(new Vector3(x, y, 0f));
		if (transform.parent != null) pos = transform.parent.InverseTransformPoint(pos);
		pos.z = transform.localPosition.z;
		transform.localPosition = pos;

		if (runOnlyOnce) enabled = false;
	}
}
