/*
 * Arranges the child ModeView items into a circular carousel and rotates it in response to touch
 * input. Init must be called first. It sorts the views by ViewId, links them into a ring, lets
 * each view record its slot, and selects index 0. OnDrag records drag progress. On release,
 * OnPress picks a direction from either the horizontal drag distance or the tap position relative
 * to the selected view. It then runs Next or Prev, which move every view one slot and report the
 * new selection through SelectedFunc. NextTo and PrevTo step repeatedly until a target index is
 * selected, and WaitTime both debounces releases and spaces out those steps.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class ModeSelector : MonoBehaviour
{
    #region Public Variable

    public bool DebugEnable = true;
    public bool DragOnly;

    /// <summary>
    /// Minimum horizontal distance, in touch coordinates, between the press and the last drag point
    /// before a drag turns the carousel.
    /// </summary>
    public float DragThreshold = 10.0f;

    /// <summary>
    /// Minimum x distance between the tap's hit point and the selected view's stored Position
    /// before a tap turns the carousel.
    /// </summary>
    public float TouchThreshold = 10.0f;

    /// <summary>
    /// The fraction of AnimateTime after which the new selection is announced. With 0.5 and 0.75,
    /// SelectView runs 0.375s in and the coroutine ends 0.125s later.
    /// </summary>
    public float BlendValue = 0.75f;

    /// <summary>
    /// Minimum seconds after a processed release before input is handled again. It is also the
    /// pause between steps of NextTo and PrevTo.
    /// </summary>
    public float WaitTime = 0.7f;

    public float AnimateTime = 0.5f;

    public EaseType AnimateType;
    #endregion //Public Variable

    #region Public Delegate
    public delegate void OnDragFinished();

    public delegate void OnSelected(ModeView view);

    public OnDragFinished OnDragFinishedFunc;

    public OnSelected SelectedFunc;

    #endregion Public Delegate

    #region Public Member
    public ModeView[] ModeViews { get; private set; }

    /// <summary>
    /// Indexes ModeViews, so it is only valid after Init.
    /// </summary>
    public ModeView SelectedView
    {
        get { return ModeViews[SelectedViewIndex]; }
    }
    public int SelectedViewIndex { get; private set; }
    #endregion

    #region Priavte Variable
    private bool _isInitialized;
    private float _lastTime;

    private bool _isDragStarted;
    private Vector2 _dragOffset = Vector2.zero;

    private Vector3 _lastHit = Vector3.zero;
    private Vector2 _lastPos = Vector2.zero;
    private Vector2 _startPos = Vector2.zero;
    #endregion //Private Variable

    #region Init
    public void Init()
    {
        // Keeps each wait longer than one animation. For example, AnimateTime 0.5 with WaitTime
        // 0.4 becomes 0.6.
        if (WaitTime <= AnimateTime)
        {
            WaitTime = AnimateTime + 0.1f;
        }

        ModeViews = GetComponentsInChildren<ModeView>();
        // Sorting by ViewId makes array order match ring order, whatever order the children have
        // in the hierarchy.
        Array.Sort(ModeViews, (a, b) =>
        {
            return a.ViewId.CompareTo(b.ViewId);
        });

        // Links each view to its neighbours, and the two lines after the loop close the ring. A
        // single view becomes its own Next and Prev.
        for (int i = 0; i < ModeViews.Length - 1; i++)
        {
            ModeViews[i].Next = ModeViews[i + 1];
            ModeViews[i + 1].Prev = ModeViews[i];
        }

        ModeViews[ModeViews.Length - 1].Next = ModeViews[0];
        ModeViews[0].Prev = ModeViews[ModeViews.Length - 1];

        // Each view records the depth, position and rotation of the slot it stands in. DebugLog's
        // ToString reads Next and Prev, so the linking above must come first.
        for (int i = 0; i < ModeViews.Length; i++)
        {
            ModeViews[i].Init(this);
            DebugLog("{0}", ModeViews[i]);
        }

        SelectedViewIndex = 0;
        SelectedView.IsSelected = true;

        _isInitialized = true;
    }

    #endregion //Init

    #region Input Hander
    public void OnPress(bool pressed)
    {
        if (!_isInitialized)
        {
            Debug.LogError("[ModeSelector] Not Init Yet!");
            return;
        }

        // Both presses and releases are dropped within WaitTime of the last release, since
        // _lastTime is only stamped on release.
        if (RealTime.time - _lastTime < WaitTime)
        {
            return;
        }

        if (pressed)
        {
            _isDragStarted = false;
            _dragOffset = Vector2.zero;
        }

        if (enabled && NGUITools.GetActive(gameObject))
        {
            if (pressed)
            {
                _startPos = UICamera.currentTouch.pos;
                _lastHit = UICamera.lastHit.point;
            }
            else
            {
                // The timestamp is taken before the threshold checks, so even a release that moves
                // nothing starts a new debounce window.
                _lastTime = RealTime.time;

                if (OnDragFinishedFunc != null)
                {
                    OnDragFinishedFunc();
                }

                // A drag to the right selects the next view. For example, a start x of 100 and a
                // last x of 150 with threshold 10 calls Next, while a last x of 105 does nothing.
                if (_isDragStarted)
                {
                    if (Mathf.Abs(_lastPos.x - _startPos.x) < DragThreshold)
                        return;

                    if (_lastPos.x > _startPos.x)   // Next
                        Next();
                    else                            // Prev
                        Prev();
                }
                else if (!DragOnly)
                {
                    if (Mathf.Abs(_lastHit.x - SelectedView.Position.x) < TouchThreshold)
                        return;

                    if (_lastHit.x > SelectedView.Position.x)   // Next
                        Next();
                    else                            // Prev
                        Prev();
                }
            }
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
            // The accumulated offset is not used to pick a direction. Direction comes from
            // _startPos and _lastPos.
            _dragOffset += delta;
            _lastPos = UICamera.currentTouch.pos;
        }
    }
    #endregion //Input Handler

    #region Move
    public Coroutine NextTo(int viewIndex)
    {
        return StartCoroutine(IENextTo(viewIndex));
    }
    /// <summary>
    /// viewIndex must be a valid index. For example, with 4 views at index 0, NextTo(2) steps 0 to
    /// 3 to 2 and waits WaitTime after each step.
    /// </summary>
    private IEnumerator IENextTo(int viewIndex)
    {
        while (SelectedViewIndex != viewIndex)
        {
            ModeViews[SelectedViewIndex].IsSelected = false;

            for (int i = 0; i < ModeViews.Length; i++)
                ModeViews[i].MoveNext();

            // MoveNext shifts each view into its Next's slot, so the selected slot is now held by
            // the previous array entry. The index therefore decreases and wraps from 0 to the last
            // index.
            SelectedViewIndex = SelectedViewIndex > 0 ? SelectedViewIndex - 1 : ModeViews.Length - 1;

            yield return new WaitForSeconds(WaitTime);
        }

        // The flag is set only after the last step, and this path never calls SelectedFunc or
        // plays the selection sound.
        ModeViews[SelectedViewIndex].IsSelected = true;
    }
    public Coroutine NextToViewId(int viewId)
    {
        return StartCoroutine(IENextToViewId(viewId));
    }
    private IEnumerator IENextToViewId(int viewId)
    {
        var viewIndex = Array.FindIndex(ModeViews, v => v.ViewId == viewId);

        // An unknown id, or the id that is already selected, causes no movement.
        if (viewIndex == -1 || viewIndex == SelectedViewIndex)
            yield break;

        yield return NextTo(viewIndex);
    }
    public Coroutine PrevTo(int viewIndex)
    {
        return StartCoroutine(IEPrevTo(viewIndex));
    }
    private IEnumerator IEPrevTo(int viewIndex)
    {
        while (SelectedViewIndex != viewIndex)
        {
            ModeViews[SelectedViewIndex].IsSelected = false;

            for (int i = 0; i < ModeViews.Length; i++)
                ModeViews[i].MovePrev();

            // MovePrev shifts each view into its Prev's slot, so the next array entry takes the
            // selected slot. The index wraps from the last index back to 0.
            SelectedViewIndex = SelectedViewIndex < ModeViews.Length - 1 ? SelectedViewIndex + 1 : 0;

            yield return new WaitForSeconds(WaitTime);
        }

        ModeViews[SelectedViewIndex].IsSelected = true;
    }
    public Coroutine PrevToViewId(int viewId)
    {
        return StartCoroutine(IEPrevToViewId(viewId));
    }
    private IEnumerator IEPrevToViewId(int viewId)
    {
        var viewIndex = Array.FindIndex(ModeViews, v => v.ViewId == viewId);

        if (viewIndex == -1 || viewIndex == SelectedViewIndex)
            yield break;

        yield return PrevTo(viewIndex);
    }

    private IEnumerator IENext()
    {
        ModeViews[SelectedViewIndex].IsSelected = false;

        for (int i = 0; i < ModeViews.Length; i++)
            ModeViews[i].MoveNext();

        SelectedViewIndex = SelectedViewIndex > 0 ? SelectedViewIndex - 1 : ModeViews.Length - 1;

        // The animation time is split so the selection is announced partway through the move, not
        // at its end.
        yield return new WaitForSeconds(AnimateTime * BlendValue);

        SelectView();

        yield return new WaitForSeconds(AnimateTime * (1.0f - BlendValue));
    }
    private Coroutine Next()
    {
        return StartCoroutine(IENext());
    }
    private IEnumerator IEPrev()
    {
        ModeViews[SelectedViewIndex].IsSelected = false;

        for (int i = 0; i < ModeViews.Length; i++)
            ModeViews[i].MovePrev();

        SelectedViewIndex = SelectedViewIndex < ModeViews.Length - 1 ? SelectedViewIndex + 1 : 0;

        yield return new WaitForSeconds(AnimateTime * BlendValue);

        SelectView();

        yield return new WaitForSeconds(AnimateTime * (1.0f - BlendValue));
    }
    private Coroutine Prev()
    {
        return StartCoroutine(IEPrev());
    }
    #endregion //Move

    private void SelectView()
    {
        Sound.SE("9");
        ModeViews[SelectedViewIndex].IsSelected = true;
        if (SelectedFunc != null)
        {
            SelectedFunc(SelectedView);
        }
    }

    #region DebugLog
    private void DebugLog(string format, params object[] args)
    {
        if (DebugEnable)
        {
            Debug.Log(string.Format(format, args));
        }
    }
    #endregion
}
