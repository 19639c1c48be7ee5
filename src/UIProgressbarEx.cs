/*
 * Scales a progress bar's foreground sprite width to a value clamped to 0..1, using the size
 * captured on Awake and keeping the height. Example: 0.25 on a 200-wide bar sets the width to 50.
 */
using UnityEngine;

public class UIProgressbarEx : MonoBehaviour {
	
	public 	  UISprite	ForeGround;
	
	private Vector2 FilledSize;
	private Vector2 Current;
	
	void Awake()
	{
		FilledSize = ForeGround.localSize;
		Current = ForeGround.localSize;
	}
	
	public float Value {
		set {
			value = Mathf.Clamp01 (value);
			if(Mathf.Approximately(value, 1))
			{
				ForeGround.SetDimensions((int)FilledSize.x, (int)FilledSize.y);
			}
			
			Current.x = value * FilledSize.x;
			ForeGround.SetDimensions((int)Current.x, (int)Current.y);
		}
	}
}
