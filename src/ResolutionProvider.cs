/*
 * Picks the screen-size profile whose aspect range contains the device's width-to-height ratio,
 * then derives a scale factor from it. ScreenResizer reads ScreenSize, so Init must run before it.
 */
using UnityEngine;
using System.Collections.Generic;
using Beltelio;

public class ResolutionProvider : Singleton<ResolutionProvider> {
	public List<ScreenSizeType> ScreenTypeDict;

	public ScreenSizeType ScreenSize { get; private set; }
	public float ScaleAspect { get; private set; }
	
	public int TargetHeight = 450;
	public Vector2 TargetAspect = new Vector2(16, 9); 
	
	public override void Init ()
	{
		base.Init();
		
		ScreenTypeDict.Sort((ScreenSizeType x, ScreenSizeType y)=>{
			return y.Ratio.CompareTo(x.Ratio);
		});
			
		var aspect = (float)Screen.width / (float)Screen.height;
		
		// The list is sorted by descending Ratio, so the widest profile is the fallback when no
		// range matches; the list must not be empty.
		ScreenSize = ScreenTypeDict[0];
		foreach(var st in ScreenTypeDict)
		{
			if(aspect >= st.MinRatio && aspect <= st.MaxRatio)
			{
				ScreenSize = st;
				break;
			}
		}
		
		// Example: TargetHeight 450 and a profile Height of 900 give a ScaleAspect of 0.5.
		ScaleAspect = (float)TargetHeight / (float)ScreenSize.Height;
		Debug.Log(string.Format("[ResolutionProvider] Running with screen aspect of: {0} Scale={1}", ScreenSize.Name, ScaleAspect));
	}
	
}
