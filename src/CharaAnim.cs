/*
 * Plays the selected character's Animator in response to taps and upward swipes on this UI object,
 * and exposes scripted reactions such as jump, smile, win and lose. SetTarget must be called first
 * to pick up the target's Animator and CharaRotator. Each animation runs as a coroutine that sets
 * _isLock, fires Animator triggers or bools on a timeline and clears the lock at the end. Starting
 * any new animation stops the previous coroutine. While locked, taps and presses are ignored.
 */
using UnityEngine;
using System.Collections;

public class CharaAnim : MonoBehaviour
{
    public float DragThreshold = 10f;
    public float WaitTime = 0.7f;

    [HideInInspector]
    public Animator Animator;
    [HideInInspector]
    public CharaRotator Rotator;
    [HideInInspector]
    public Transform Target;

    private Vector2 _lastPos = Vector2.zero;
    private Vector2 _startPos = Vector2.zero;

    private float _lastTime = 0f;
    private bool _isDragStarted = false;

    /// <summary>
    /// Set while a scripted animation runs; OnClick and OnPress return early while it is true.
    /// </summary>
    private bool _isLock;

    public void SetTarget(Transform target)
    {
        Target = target;
        if (Target != null)
        {
            Rotator = Target.GetComponent<CharaRotator>();
            Animator = Target.GetComponent<Animator>();
        }
    }

    void OnClick()
    {
        if (_isLock)
        {
            return;
        }

        if (Animator == null)
        {
            return;
        }

        // Random.value lies in [0, 1], so the normal and the strong attack are each picked about
        // half the time.
        if (Random.value > 0.5f)
        {
            PlayAttack();
        }
        else
        {
            PlayAttackStrong();
        }
    }

    public void OnDrag(Vector2 delta)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            if (!_isDragStarted)
            {
                _isDragStarted = true;
            }

            _lastPos = UICamera.currentTouch.pos;
        }
    }

    public void OnPress(bool pressed)
    {
        if (_isLock)
        {
            return;
        }

        // After a swipe jump, both presses and releases are ignored for WaitTime seconds, measured
        // with RealTime.
        if (RealTime.time - _lastTime < WaitTime)
        {
            return;
        }

        if (pressed == true)
        {
            _isDragStarted = false;
        }

        if (enabled && NGUITools.GetActive(gameObject))
        {
            if (pressed == true)
            {
                _startPos = UICamera.currentTouch.pos;
            }
            else
            {
                // Example with DragThreshold 10: a press at y 100, dragged to y 115 and released,
                // moves 15, so it plays a jump. A drag to y 105 or a downward drag does nothing,
                // and a release without any drag never jumps.
                if (Mathf.Abs(_lastPos.y - _startPos.y) < DragThreshold)
                    return;

                if (_isDragStarted && _lastPos.y > _startPos.y)
                {
                    _lastTime = RealTime.time;

                    PlayJump();
                }
            }
        }
    }

    public void Smile(System.Action onComplete = null)
    {
        // Stopping other coroutines first also cancels the pending onComplete of an earlier smile.
        StopAllCoroutines();
        StartCoroutine(IESmile(onComplete));
    }

    private IEnumerator IESmile(System.Action onComplete = null)
    {
        _isLock = true;
        // The Win bool is held for one second, then onComplete runs, and input stays locked for
        // another half second.
        Animator.SetBool(AnimBool.Win, true);
        yield return new WaitForSeconds(1f);
        Animator.SetBool(AnimBool.Win, false);
        if (onComplete != null)
        {
            onComplete();
        }
        yield return new WaitForSeconds(0.5f);
        _isLock = false;
    }

    public void OnNextClicked()
    {
        StopAllCoroutines();
        StartCoroutine(IEJump());
    }

    public void PlayJump()
    {
        StopAllCoroutines();
        StartCoroutine(IEJump());
    }

    public void PlayAttack()
    {
        StopAllCoroutines();
        StartCoroutine(IEAttack());
    }

    private IEnumerator IEAttack()
    {
        _isLock = true;
        Animator.SetTrigger(AnimBool.Attack);
        yield return new WaitForSeconds(0.5f);
        Animator.SetTrigger(AnimBool.AttackRecovery);
        yield return new WaitForSeconds(0.5f);
        _isLock = false;
    }

    public void PlayAttackStrong()
    {
        StopAllCoroutines();
        StartCoroutine(IEAttackStrong());
    }

    private IEnumerator IEAttackStrong()
    {
        _isLock = true;
        Animator.SetTrigger(AnimBool.AttackStrong);
        yield return new WaitForSeconds(0.75f);
        Animator.SetTrigger(AnimBool.AttackRecovery);
        yield return new WaitForSeconds(0.5f);
        _isLock = false;
    }

    private IEnumerator IEJump()
    {
        // The sequence locks input for 1.65 s in total: 0.25 + 0.25 + 0.15 + 0.5 + 0.5.
        _isLock = true;
        Animator.SetTrigger(AnimBool.Jump);
        yield return new WaitForSeconds(0.25f);
        Animator.SetTrigger(AnimBool.JumpFall);
        yield return new WaitForSeconds(0.25f);
        Animator.SetTrigger(AnimBool.JumpLand);
        yield return new WaitForSeconds(0.15f);
        Animator.SetTrigger(AnimBool.Attack);
        yield return new WaitForSeconds(0.5f);
        Animator.SetTrigger(AnimBool.AttackRecovery);
        yield return new WaitForSeconds(0.5f);
        _isLock = false;
    }

    public void PlayWin()
    {
        StopAllCoroutines();
        StartCoroutine(IEWin());
    }

    private IEnumerator IEWin()
    {
        // Unlike the timed animations, win and lose leave the lock and the bool set until
        // SetLock(false) clears them.
        _isLock = true;
        Animator.SetBool(AnimBool.Win, true);

        yield return new WaitForEndOfFrame();
    }

    public void PlayLose()
    {
        StopAllCoroutines();
        StartCoroutine(IELose());
    }

    private IEnumerator IELose()
    {
        _isLock = true;
        Animator.SetBool(AnimBool.Lose, true);

        yield return new WaitForEndOfFrame();
    }

    public void SetLock(bool isLock)
    {
        _isLock = isLock;
        if (_isLock == false)
        {
            Animator.SetBool(AnimBool.Lose, false);
            Animator.SetBool(AnimBool.Win, false);
        }
    }
}
