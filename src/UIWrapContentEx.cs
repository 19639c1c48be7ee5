/*
 * The character list's looping row (NGUI's UIWrapContent) that reports each item it moves through
 * OnItemUpdateFunc, so the list can restack the items.
 */
using UnityEngine;

public class UIWrapContentEx : UIWrapContent
{
	public delegate void OnItemUpdate(Transform item, int index);
	public OnItemUpdate OnItemUpdateFunc;

	protected override void UpdateItem(Transform item, int index)
	{
		base.UpdateItem(item, index);

		if (OnItemUpdateFunc != null)
		{
			OnItemUpdateFunc(item, index);
		}
	}
}
