// Stand-in for NGUI's UISlider (headless): a 0..1 value that runs onChange when it changes. Dragging
// the thumb moves the value by the drag's x over the bar's length (Length units, as there is no art).
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float mValue = 1f;

	const float Length = 100f;

	void OnDrag(Vector2 delta)
	{
		value += delta.x / Length;
	}

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			EventDelegate.Execute(onChange);
		}
	}
}
