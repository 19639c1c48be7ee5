// Stand-in for NGUI's UILabel (headless): keeps its text.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}
}
