// Stand-in for the touch-pad joystick plug-in: a round pad whose thumb follows the finger (OnPress,
// OnDrag) up to its radius and springs back to the centre on release. The pad's events hand on the
// thumb's offset as an axis (-1..1) and the release, as the inspector wires them.
using System;
using UnityEngine;

public class TouchStick : MonoBehaviour
{
	public Transform thumb;
	public float radius = 60f;
	public Action<Vector2> onMove;
	public Action onRelease;

	void OnPress(bool pressed)
	{
		thumb.localPosition = Vector3.zero;
		if(!pressed && onRelease != null) onRelease();
	}

	void OnDrag(Vector2 delta)
	{
		Vector3 p = thumb.localPosition + new Vector3(delta.x, delta.y, 0);
		if(p.magnitude > radius) p = p.normalized * radius;
		thumb.localPosition = p;
		if(onMove != null) onMove(new Vector2(p.x / radius, p.y / radius));
	}
}
