// Stand-in for NGUI's UIInput (headless): keeps the typed text. The host types through Insert, which
// passes each character through onValidate; "OnSelectEvent" selects the field (brings up the keyboard).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public OnValidate onValidate;

	[SerializeField] string mValue = "";
	bool mSelected;

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}

	public bool isSelected
	{
		get { return mSelected; }
	}

	// Appends text as typed: a character that onValidate turns into '\0' is dropped.
	public void Insert(string text)
	{
		string val = mValue;
		foreach (char c in text)
		{
			char ch = onValidate != null ? onValidate(val, val.Length, c) : c;
			if (ch != '\0') val += ch;
		}
		mValue = val;
	}

	void OnSelectEvent()
	{
		mSelected = true;
	}
}
