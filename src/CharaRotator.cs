/*
 * Lets the player spin a character model around its vertical axis by dragging, turning either the
 * assigned target or, if none is set, this object itself.
 */
using UnityEngine;

using LitJson;


public class CharaRotator : MonoBehaviour
{
    public float angle = 45f;

    [HideInInspector]
    public float speed = 1f;

    private Transform _transform;

    private Transform _target;

    private void Start()
    {
        _transform = this.transform;
    }

    public void SetTarget(Transform target)
    {
        _target = target;
        // Each new target starts turned to the configured angle, 45 degrees by default.
        _target.localRotation = Quaternion.Euler(0, angle, 0);
    }

    void OnDrag(Vector2 delta)
    {
        // Clearing the touch's click notification stops a drag from also counting as a click.
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;

        if (_target != null)
        {
            // Horizontal drag maps to yaw at half a degree per pixel times speed. For example, a
            // 40 px drag to the right at speed 1 turns by -20 degrees. Multiplying on the left
            // applies the turn about the parent's Y axis.
            _target.localRotation = Quaternion.Euler(0, -0.5f * delta.x * speed, 0) * _target.localRotation;
        }
        else
        {
            _transform.localRotation = Quaternion.Euler(0, -0.5f * delta.x * speed, 0) * _transform.localRotation;
        }
    }
}
