/*
 * Turns an on-screen attack stick into OSD button events. Pressing presses "Attack"; dragging the
 * knob more than 30 units off centre presses a directional attack. OnDrag and OnPress queue button
 * actions in two parallel queues, one for the parameter and one for the type, which must always be
 * enqueued in pairs. FixedUpdate applies one queued action per step and waits after releases, so
 * each press and release lands on a separate input step.
 */
using UnityEngine;
using System.Collections.Generic;

public class JoyAttack : MonoBehaviour
{
    public Transform button;
    public InputSourceManager Manager;

    InputButtonParam _param;
    /// <summary>
    /// Type 0 means press. A value of 1 or more means release, then wait that many steps before the
    /// next action.
    /// </summary>
    private Queue<InputButtonParam> actionQueue;
    private Queue<int> actionType;
    private bool _inPress;
    /// <summary>
    /// True while a directional attack is active. Starts true, but the first press clears it.
    /// </summary>
    private bool _isTriggered = true;

    /// <summary>
    /// Last triggered direction: 1 right, 2 left, 3 up, 4 down.
    /// </summary>
    int preState = 0;
    InputButtonParam _lastButton;
    int nextWait = 0;

    // Use this for initialization 
    void Start()
    {
        _param = new InputButtonParam();
        _param.buttonName = "Attack";
        actionType = new Queue<int>();
        actionQueue = new Queue<InputButtonParam>();
    }

    /// <summary>
    /// If a direction was triggered during the drag, ending the press queues releases of both
    /// Attack and the direction. Otherwise Attack is released at once.
    /// </summary>
    void OnPress(bool pressed)
    {
        _inPress = pressed;
        if (!_inPress)
        {
            if (_isTriggered)
            {
                actionQueue.Enqueue(_param);
                actionType.Enqueue(1);
                actionQueue.Enqueue(_lastButton);
                actionType.Enqueue(1);
            }
            else
            {
                Manager.OnOSDButtonRelease(_param);
            }
        }
        else
        {
            _isTriggered = false;
            Manager.OnOSDButtonPress(_param);
        }
    }

    /// <summary>
    /// Reads the knob's local position rather than the drag delta.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        float x = button.localPosition.x;
        float y = button.localPosition.y;
        if (_isTriggered)
        {
            // Ends a directional attack once the knob returns within 10 units of centre on the
            // triggering axis. The release carries a wait of 8. Nothing changes while more than
            // one action is pending.
            if ((preState == 1 && x < 10) || (preState == 2 && x > -10) || (preState == 3 && y < 10) || (preState == 4 && y > -10))
            {
                if (actionQueue.Count > 1) return;
                actionQueue.Enqueue(_lastButton);
                actionType.Enqueue(8);
                _isTriggered = false;
            }
        }
        if (_isTriggered)
        {
            return;
        }
        // Axes are tested in order right, left, up, down, so a diagonal past 30 on both axes
        // triggers the horizontal direction.
        if (x > 30)
        {
            preState = 1;
            _isTriggered = true;
            _lastButton = new InputButtonParam();
            _lastButton.buttonName = "AttackRight";
            actionQueue.Enqueue(_lastButton);
            actionType.Enqueue(0);
        }
        else if (x < -30)
        {
            preState = 2;
            _isTriggered = true;
            _lastButton = new InputButtonParam();
            _lastButton.buttonName = "AttackLeft";
            actionQueue.Enqueue(_lastButton);
            actionType.Enqueue(0);
        }
        else if (y > 30)
        {
            preState = 3;
            _isTriggered = true;
            _lastButton = new InputButtonParam();
            _lastButton.buttonName = "AttackUp";
            actionQueue.Enqueue(_lastButton);
            actionType.Enqueue(0);
        }
        else if (y < -30)
        {
            preState = 4;
            _isTriggered = true;
            _lastButton = new InputButtonParam();
            _lastButton.buttonName = "AttackDown";
            actionQueue.Enqueue(_lastButton);
            actionType.Enqueue(0);
        }
    }

    /// <summary>
    /// After a release of type t, nextWait is t. Steps then decrement it until it reaches 1, so a
    /// type-8 release skips 7 steps and a type-1 release skips none.
    /// </summary>
    void FixedUpdate()
    {
        if (nextWait > 1)
        {
            nextWait--;
            return;
        }
        if (actionType.Count > 0)
        {
            int type = actionType.Peek();
            if (type >= 1)
            {
                nextWait = type;
                actionType.Dequeue();
                InputButtonParam action = actionQueue.Dequeue();
                Manager.OnOSDButtonRelease(action);
            }
            else if (type == 0)
            {
                actionType.Dequeue();
                InputButtonParam action = actionQueue.Dequeue();
                Manager.OnOSDButtonPress(action);
            }
        }
    }
}
