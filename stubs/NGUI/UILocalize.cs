// Stand-in for NGUI's UILocalize (headless): sets the label beside it to the text of key in the
// current language when enabled and on the "OnLocalize" message.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	void OnEnable()
	{
		OnLocalize();
	}

	void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
	}
}
