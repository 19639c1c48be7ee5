// Stand-in for NGUI's NGUIMath (headless): bounds of the widgets under a transform.
using UnityEngine;

public static class NGUIMath
{
	// Bounds of every active, enabled widget under t (t included), in t's local space; empty bounds
	// at the origin when there is none.
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		bool found = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);

		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 corner in w.localCorners)
			{
				Vector3 p = t.InverseTransformPoint(w.transform.TransformPoint(corner));
				if (found) b.Encapsulate(p);
				else
				{
					b = new Bounds(p, Vector3.zero);
					found = true;
				}
			}
		}
		return b;
	}
}
