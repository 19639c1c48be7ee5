// Stand-in for NGUI's UICamera (headless): the touch being handled, which the host fills in before it
// sends OnPress/OnDrag/OnClick, and the last raycast hit.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		// Set to None by a handler (e.g. a drag) so that the release sends no OnClick.
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static RaycastHit lastHit;
}
