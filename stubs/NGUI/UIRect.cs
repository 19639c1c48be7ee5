// Stand-in for NGUI's UIRect (headless): the common base of widgets and panels, whose alpha TweenAlpha drives.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}
