/*
 * A group of widgets handled as one (NumberImage's digit sprites): SetDepth puts every widget of
 * the group at the given depth.
 */
using UnityEngine;

public class UIWidgetGroup : MonoBehaviour
{
	public UIWidget[] widgets = new UIWidget[0];

	public virtual void SetDepth(int depth)
	{
		foreach (UIWidget widget in widgets)
		{
			widget.depth = depth;
		}
	}
}
