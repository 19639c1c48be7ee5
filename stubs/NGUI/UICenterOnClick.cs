// Stand-in for NGUI's UICenterOnClick (headless): a click on this item centres it through the
// UICenterOnChild above it.
using UnityEngine;

public class UICenterOnClick : MonoBehaviour
{
	public virtual void OnClick()
	{
		UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
		if (center != null) center.CenterOn(transform);
	}
}
