// Stand-in for NGUI's UIRoot (headless): keeps the virtual screen heights it is given.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight;
	public int minimumHeight;
	public int maximumHeight;
}
