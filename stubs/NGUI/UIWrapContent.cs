// Stand-in for NGUI's UIWrapContent (headless): lays its children out in a row itemSize apart and,
// as the panel above scrolls, moves a child that falls more than half the row away from the view's
// centre to the other end, so the row loops. Each move is reported through UpdateItem.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;

	List<Transform> mChildren = new List<Transform>();

	protected virtual void Start()
	{
		SortBasedOnScrollMovement();
	}

	// Orders the children by name and places them one itemSize apart along x.
	public void SortBasedOnScrollMovement()
	{
		mChildren.Clear();
		foreach (Transform child in transform) mChildren.Add(child);
		mChildren.Sort((a, b) => string.Compare(a.name, b.name));

		for (int i = 0; i < mChildren.Count; i++)
		{
			Transform t = mChildren[i];
			t.localPosition = new Vector3(i * itemSize, 0f, 0f);
			UpdateItem(t, i);
		}
	}

	protected virtual void Update()
	{
		WrapContent();
	}

	public void WrapContent()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null || mChildren.Count == 0) return;

		Vector3 centre = transform.InverseTransformPoint(panel.transform.TransformPoint(panel.clipOffset));
		float extent = itemSize * mChildren.Count;
		float half = extent * 0.5f;

		for (int i = 0; i < mChildren.Count; i++)
		{
			Transform t = mChildren[i];
			Vector3 pos = t.localPosition;
			float dist = pos.x - centre.x;
			if (dist < -half) pos.x += extent;
			else if (dist > half) pos.x -= extent;
			else continue;
			t.localPosition = pos;
			UpdateItem(t, i);
		}
	}

	protected virtual void UpdateItem(Transform item, int index)
	{
	}
}
