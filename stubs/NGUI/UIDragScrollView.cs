// Stand-in for NGUI's UIDragScrollView (headless): presses and drags on this item move the
// UIScrollView above it.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	void OnPress(bool pressed)
	{
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view != null) view.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view != null) view.Drag(delta);
	}
}
