/*
 * On Awake, fixes the NGUI UIRoot and every child background resizer to the height of the profile
 * chosen by ResolutionProvider.
 */
using UnityEngine;
using Beltelio;

public class ScreenResizer : MonoBehaviour {
	
	void Awake () 
	{
		Resize();
	}
	
	public void Resize()
	{
		// Update UI Root
		var root = GetComponent<UIRoot>();
		var screenSize = Singleton<ResolutionProvider>.Instance.ScreenSize;
		
		// Equal manual, minimum and maximum heights keep the virtual height fixed on every device.
		root.manualHeight = screenSize.Height;
		root.minimumHeight = screenSize.Height;
		root.maximumHeight = screenSize.Height;
		
		var rList = GetComponentsInChildren<BGSpriteResizer>();
		foreach(var r in rList)
		{
			r.Height = screenSize.Height;
		}
		
		// Update Bg resizer
		var bgList = GetComponentsInChildren<BGTextureResizer>();
		foreach(var bgr in bgList)
		{
			bgr.Height = screenSize.Height;
		}
	}
}
