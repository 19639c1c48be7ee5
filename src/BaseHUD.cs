/*
 * Coordinates HUD panels drawn with Unity's immediate-mode GUI. Each instance registers itself by
 * its runtime type in a shared static dictionary, and Awake splits the screen area into one slot
 * per registered type. The first enabled instance to wake becomes the only renderer. Its OnGUI
 * draws the registered panels through the virtual Draw and Show methods that subclasses override.
 * Destroying the renderer clears the shared registry and static flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseHUD : MonoBehaviour
{
	// --------------
	// New UI control
	
	public enum Anchor {Top,Left,Center,Right,Bottom};
	public enum Layout {Verticle,Horizontal};

	[HideInInspector]
	public bool	Enable	= true;
	[HideInInspector]
	public bool	Auto	= true;
	[HideInInspector]
	public float leftOffset = 250;

	[HideInInspector]
	public Layout		layout		= Layout.Horizontal;
	[HideInInspector]
	public Vector2		TopLeft		= Vector2.zero;
	[HideInInspector]
	public Vector2		BottomRight	= Vector2.zero;
	[HideInInspector]
	public Rect			DrawRect 	= new Rect();

	[HideInInspector]
	public Anchor		ExtraAnchor	= Anchor.Left;
	[HideInInspector]
	public float		Margin		= 5;
	[HideInInspector]
	public float		ExtraHeight	= 60;
	[HideInInspector]
	public float		ExtraWidth	= 180;
	[HideInInspector]
	public Rect			ExtraRect 	= new Rect();

	/// <summary>
	/// Keyed by subclass type, so all instances of one type share one slot.
	/// </summary>
	public	static	Dictionary<System.Type, List<BaseHUD>>	HUBObjects	= new Dictionary<System.Type, List<BaseHUD>>();
	public	static	BaseHUD renderer			= null;
	public	static	bool	IsInitialized	= false;
	public	static	bool	IsHUDEnable		= false;
	public	static	int		lastCount		= 0;
	public	static	int		extraCount		= 0;

	void Awake()
	{
		System.Type HType	= GetType();
		if (!HUBObjects.ContainsKey(HType))
		{
			HUBObjects.Add(HType, new List<BaseHUD>());
		}
		if (!HUBObjects[HType].Contains(this))
		{
			HUBObjects[HType].Add(this);

			if (Auto)
			{
				TopLeft		= Vector2.zero;
				BottomRight	= new Vector2(Screen.width, Screen.height);
			}

			// Counts registered types, not instances, and is at least one because this type was
			// just added. For example, three types across a 1920-pixel screen with leftOffset 250
			// give w = 640 and slots starting at x = 250, 890 and 1530.
			int lastCount = HUBObjects.Keys.Count;
			float l = TopLeft.x + leftOffset;
			float t = TopLeft.y;
			float w = BottomRight.x - TopLeft.x;
			float h = BottomRight.y - TopLeft.y;

			if (layout == Layout.Horizontal)
				w = w / lastCount;
			else
				h = h / lastCount;

			foreach (System.Collections.Generic.KeyValuePair<System.Type, List<BaseHUD>> pair in HUBObjects) 
			{
	        	foreach (BaseHUD item in pair.Value) 
	        	{
					// Instances that woke earlier are laid out again, so the slots shrink each
					// time a new type wakes.
					item.DrawRect.Set(l, t, w, h);
	        	}
				if (layout == Layout.Horizontal)
					l += w;
				else
					t += h;
			}
		}

		if (!IsInitialized && enabled)
		{
			IsInitialized	= true;
			renderer		= this;
		}

		if (renderer == this)
		{
			// Any anchor other than Left puts the box on the right. For example, Right with a
			// right edge of 1920, Margin 5 and ExtraWidth 180 gives l = 1735.
			float l	= ExtraAnchor == Anchor.Left	? TopLeft.x + Margin : BottomRight.x - Margin - ExtraWidth;
			float t	= TopLeft.y + Margin;
			ExtraRect.Set(l, t, ExtraWidth, ExtraHeight);
		}

		ListOnGUIFunctions();
	}

	void OnGUI()
	{
		if (renderer == this)
		{
			GUILayout.BeginHorizontal();

			if (IsHUDEnable)
			{
				foreach (System.Collections.Generic.KeyValuePair<System.Type, List<BaseHUD>> pair in HUBObjects) 
				{
					// Each type's area uses its first instance's rectangle.
					GUILayout.BeginArea(pair.Value[0].DrawRect);
		        	foreach (BaseHUD item in pair.Value) 
		        	{
						item.Draw();
		        	}
					GUILayout.EndArea();
				}
			}

			GUILayout.BeginArea(ExtraRect);
			GUILayout.BeginHorizontal();

			foreach (System.Collections.Generic.KeyValuePair<System.Type, List<BaseHUD>> pair in HUBObjects) 
			{
	        	foreach (BaseHUD item in pair.Value) 
	        	{
					item.Show();
	        	}
			}
			GUILayout.EndHorizontal();
			GUILayout.EndArea();

			GUILayout.EndHorizontal();
		}
	}

	/// <summary>
	/// Logs every scene MonoBehaviour whose type declares a non-public instance OnGUI, found by
	/// reflection.
	/// </summary>
	public static void ListOnGUIFunctions()
	{
		MonoBehaviour[] objects = FindObjectsOfType<MonoBehaviour>();
		foreach(MonoBehaviour item in objects)
		{
			System.Type T = item.GetType();

			bool OnGUIfound = T.GetMethod("OnGUI", System.Reflection.BindingFlags.NonPublic 
			                   | System.Reflection.BindingFlags.Instance) != null;

			if (OnGUIfound)
			{
				Debug.Log("OnGUI Class: " + T.ToString());
			}
		}
	}

	public virtual void Draw()
	{
		return;
	}

	public virtual void Show()
	{
		return;
	}

	void OnDestroy()
	{
		if (renderer == this)
		{
			// Resets the shared state and restores Time.timeScale to 1, so instances that wake
			// later start a new registry.
			HUBObjects.Clear();

			renderer		= null;
			IsInitialized	= false;
			IsHUDEnable		= false;
			lastCount		= 0;

			Time.timeScale	= 1;
		}
	}
}
