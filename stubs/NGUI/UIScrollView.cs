// Stand-in for NGUI's UIScrollView (headless): a drag moves the panel it sits on (and its clip offset
// the other way), as far as the drag goes; on release, the UICenterOnChild below it recentres.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public void Press(bool pressed)
	{
		if (pressed) return;
		UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
		if (center != null) center.Recenter();
	}

	public void Drag(Vector2 delta)
	{
		UIPanel panel = GetComponent<UIPanel>();
		transform.localPosition += new Vector3(delta.x, 0f, 0f);
		if (panel != null) panel.clipOffset -= new Vector2(delta.x, 0f);
	}
}
