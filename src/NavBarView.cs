/*
 * Drives a bottom navigation bar with five buttons and two sets of text views, only one set in use
 * at a time. Each button slides between a rest position recorded in Awake and a spot 200 units
 * below it. Hide snaps every button to the lowered spot at once and deactivates it. Each FadeIn or
 * FadeOut coroutine tweens a single button with the shared Method and AnimateTime, then switches
 * the button's active state once AnimateTime has passed. A text view is chosen by storing a mode
 * with SetPlayModeText or SetInvModeText and then running the matching fade-in, which hides the
 * current view, swaps TextViews to that set and indexes it by the mode's integer value. OnNext and
 * OnPrev forward button presses to the NextFunc and PrevFunc delegates.
 */
using UnityEngine;
using System.Collections;

public class NavBarView : MonoBehaviour
{
    /// <summary>
    /// Easing curve copied onto every position tween this bar starts.
    /// </summary>
    public UITweener.Method Method;
    /// <summary>
    /// Seconds each slide lasts; the coroutines also wait this long before toggling a button's
    /// active state.
    /// </summary>
    public float AnimateTime = 0.25f;

    public UnityEngine.Transform BackButton;
    public UnityEngine.Transform NextButton;
    public UnityEngine.Transform RetryButton;
    public UnityEngine.Transform BuyButton;
    public UnityEngine.Transform ChangeButton;

    /// <summary>
    /// Ordered so that the integer value of each PlayModes member is the index of its text view,
    /// which IEFadeInPlayModeTextView relies on.
    /// </summary>
    public GameObject[] PlayModeTextViews;
    /// <summary>
    /// Same ordering rule, keyed by InvModes values.
    /// </summary>
    public GameObject[] VsFriendModeTextViews;

    public delegate void OnNextFunc();
    public delegate void OnPrevFunc();

    public OnNextFunc NextFunc;
    public OnPrevFunc PrevFunc;

    private int _activeViewIndex;
    /// <summary>
    /// Last view shown through ActiveViewIndex, which IEFadeOutTextView hides; it stays null until
    /// the first fade-in selects a view.
    /// </summary>
    private GameObject _activeTextView;

    /// <summary>
    /// Hide and fade targets are always computed from these, so the buttons return to where they
    /// were at Awake no matter where a tween left them.
    /// </summary>
    private Vector3 _backInitPos;
    private Vector3 _nextInitPos;
    private Vector3 _buyInitPos;
    private Vector3 _retryInitPos;
    private Vector3 _changeInitPos;

    private PlayModes _playMode;
    private InvModes _invMode;

    void Awake()
    {
        _backInitPos = BackButton.localPosition;
        _nextInitPos = NextButton.localPosition;
        _buyInitPos = BuyButton.localPosition;
        _retryInitPos = RetryButton.localPosition;
        _changeInitPos = ChangeButton.localPosition;
    }

    /// <summary>
    /// Points at PlayModeTextViews or VsFriendModeTextViews and is null until one of the text-view
    /// fade-ins assigns it, so ActiveViewIndex cannot be set before that.
    /// </summary>
    public GameObject[] TextViews { get; private set; }

    public int ActiveViewIndex
    {
        get { return _activeViewIndex; }
        set
        {
            // Out-of-range values are ignored entirely, so the old index and the visible views
            // stay as they were; with 3 views, both 3 and -1 return here.
            if (value < 0 || value > TextViews.Length - 1)
            {
                return;
            }

            _activeViewIndex = value;

            // Every other view in the current set is turned off first, so at most one view of this
            // set is active afterwards.
            for (var i = 0; i < TextViews.Length; i++)
            {
                if (_activeViewIndex != i)
                {
                    TextViews[i].SetActive(false);
                }
            }

            // Always true after the guard above; the chosen view is recorded so IEFadeOutTextView
            // can hide it later.
            if (_activeViewIndex >= 0 && _activeViewIndex <= TextViews.Length - 1)
            {
                _activeTextView = TextViews[_activeViewIndex];
                _activeTextView.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Deactivates every view in both sets regardless of which set TextViews points at, and leaves
    /// _activeTextView unchanged.
    /// </summary>
    public void HideAllTextViews()
    {
        foreach (var vsModeTxView in VsFriendModeTextViews)
        {
            if (vsModeTxView.activeSelf)
            {
                vsModeTxView.SetActive(false);
            }
        }

        foreach (var pModeTxView in PlayModeTextViews)
        {
            if (pModeTxView.activeSelf)
            {
                pModeTxView.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Instant version of the fade-outs: each button is placed 200 units below its rest position
    /// and deactivated without tweening, so a rest y of -300 becomes -500.
    /// </summary>
    public void Hide()
    {
        BackButton.localPosition = new Vector3(_backInitPos.x, _backInitPos.y - 200, _backInitPos.z);
        NextButton.localPosition = new Vector3(_nextInitPos.x, _nextInitPos.y - 200, _nextInitPos.z);
        BuyButton.localPosition = new Vector3(_buyInitPos.x, _buyInitPos.y - 200, _buyInitPos.z);
        RetryButton.localPosition= new Vector3(_retryInitPos.x, _retryInitPos.y - 200, _retryInitPos.z);
        ChangeButton.localPosition = new Vector3(_changeInitPos.x, _changeInitPos.y - 200, _changeInitPos.z);

        BackButton.gameObject.SetActive(false);
        NextButton.gameObject.SetActive(false);
        BuyButton.gameObject.SetActive(false);
        RetryButton.gameObject.SetActive(false);
        ChangeButton.gameObject.SetActive(false);

        HideAllTextViews();
    }

    /// <summary>
    /// Tweens Back up to its rest position and activates it only after AnimateTime has passed; the
    /// other FadeIn coroutines follow this same pattern for their own button.
    /// </summary>
    private IEnumerator IEFadeInBack()
    {
        var tweener = TweenPosition.Begin(BackButton.gameObject, AnimateTime, _backInitPos);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);

        BackButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns the started Coroutine so a calling coroutine can yield on it and resume after the
    /// slide finishes.
    /// </summary>
    public Coroutine FadeInBack()
    {
        return StartCoroutine(IEFadeInBack());
    }

    /// <summary>
    /// Mirror of the fade-in: tweens Back to 200 units below rest, then deactivates it after
    /// AnimateTime; the other FadeOut coroutines repeat this for their own button.
    /// </summary>
    private IEnumerator IEFadeOutBack()
    {
        var toHidePos = _backInitPos + new Vector3(0, -200, 0);
        var tweener = TweenPosition.Begin(BackButton.gameObject, AnimateTime, toHidePos);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);
        BackButton.gameObject.SetActive(false);
    }

    public Coroutine FadeOutBack()
    {
        return StartCoroutine(IEFadeOutBack());
    }

    private IEnumerator IEFadeInNext()
    {
        var tweener = TweenPosition.Begin(NextButton.gameObject, AnimateTime, _nextInitPos);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);

        NextButton.gameObject.SetActive(true);
    }

    public Coroutine FadeInNext()
    {
        return StartCoroutine(IEFadeInNext());
    }

    private IEnumerator IEFadeOutNext()
    {
        var toHidePos = _nextInitPos + new Vector3(0, -200, 0);
        var tweener = TweenPosition.Begin(NextButton.gameObject, AnimateTime, toHidePos);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);
        NextButton.gameObject.SetActive(false);
    }

    public Coroutine FadeOutNext()
    {
        return StartCoroutine(IEFadeOutNext());
    }

    private IEnumerator IEFadeInBuy()
    {
        var tweener = TweenPosition.Begin(BuyButton.gameObject, AnimateTime, _buyInitPos);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);

        BuyButton.gameObject.SetActive(true);
    }

    public Coroutine FadeInBuy()
    {
        return StartCoroutine(IEFadeInBuy());
    }

    private IEnumerator IEFadeOutBuy()
    {
        var toHidePos = _buyInitPos + new Vector3(0, -200, 0);
        var tweener = TweenPosition.Begin(BuyButton.gameObject, AnimateTime, toHidePos);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);
        BuyButton.gameObject.SetActive(false);
    }

    public Coroutine FadeOutBuy()
    {
        return StartCoroutine(IEFadeOutBuy());
    }

    private IEnumerator IEFadeInRetry()
    {
        var tweener = TweenPosition.Begin(RetryButton.gameObject, AnimateTime, _retryInitPos);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);

        RetryButton.gameObject.SetActive(true);
    }

    public Coroutine FadeInRetry()
    {
        return StartCoroutine(IEFadeInRetry());
    }

    private IEnumerator IEFadeInChange()
    {
        var tweener = TweenPosition.Begin(ChangeButton.gameObject, AnimateTime, _changeInitPos);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);

        ChangeButton.gameObject.SetActive(true);
    }

    public Coroutine FadeInChange()
    {
        return StartCoroutine(IEFadeInChange());
    }

    private IEnumerator IEFadeOutChange()
    {
        var toHidePos = _changeInitPos + new Vector3(0, -200, 0);
        var tweener = TweenPosition.Begin(ChangeButton.gameObject, AnimateTime, toHidePos);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);
        ChangeButton.gameObject.SetActive(false);
    }

    public Coroutine FadeOutChange()
    {
        return StartCoroutine(IEFadeOutChange());
    }

    private IEnumerator IEFadeOutRetry()
    {
        var toHidePos = _retryInitPos + new Vector3(0, -200, 0);
        var tweener = TweenPosition.Begin(RetryButton.gameObject, AnimateTime, toHidePos);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);
        RetryButton.gameObject.SetActive(false);
    }

    public Coroutine FadeOutRetry()
    {
        return StartCoroutine(IEFadeOutRetry());
    }

    public Coroutine FadeInPlayModeTextView()
    {
        return StartCoroutine(IEFadeInPlayModeTextView());
    }

    /// <summary>
    /// Only stores the mode, and nothing changes on screen until FadeInPlayModeTextView runs; until
    /// this is called, _playMode keeps its zero default.
    /// </summary>
    public void SetPlayModeText(PlayModes playMode)
    {
        _playMode = playMode;
    }

    /// <summary>
    /// Waits for the current view to be hidden, then switches the set and selects by mode: if
    /// (int)_playMode is 1, PlayModeTextViews[1] is shown and the rest of that set are hidden. An
    /// out-of-range mode is ignored by the setter, so the old view stays hidden and nothing new
    /// appears.
    /// </summary>
    private IEnumerator IEFadeInPlayModeTextView()
    {
        yield return FadeOutTextView();

        TextViews = PlayModeTextViews;

        ActiveViewIndex = (int)_playMode;

        // A caller yielding on this coroutine keeps waiting AnimateTime after the switch, matching
        // the button timing.
        yield return new WaitForSeconds(AnimateTime);
    }

    public Coroutine FadeInVsFriendModeTextView()
    {
        return StartCoroutine(IEFadeInVsFriendModeTextView());
    }

    public void SetInvModeText(InvModes invMode)
    {
        _invMode = invMode;
    }

    /// <summary>
    /// Same steps as the play-mode version, using VsFriendModeTextViews and _invMode.
    /// </summary>
    private IEnumerator IEFadeInVsFriendModeTextView()
    {
        yield return FadeOutTextView();

        TextViews = VsFriendModeTextViews;

        ActiveViewIndex = (int)_invMode;

        yield return new WaitForSeconds(AnimateTime);
    }

    public Coroutine FadeOutTextView()
    {
        return StartCoroutine(IEFadeOutTextView());
    }

    /// <summary>
    /// Does nothing when no view has been shown yet; otherwise it hides the last shown view and
    /// waits for the end of the frame before the caller continues.
    /// </summary>
    private IEnumerator IEFadeOutTextView()
    {
        if (_activeTextView == null)
        {
            yield break;
        }

        _activeTextView.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Sound effect "6" plays only when a handler is attached, so presses with no NextFunc are
    /// silent.
    /// </summary>
    public void OnNext()
    {
        if (NextFunc != null)
        {
            Sound.SE("6");
            NextFunc();
        }
    }

    public void OnPrev()
    {
        if (PrevFunc != null)
        {
            Sound.SE("6");
            PrevFunc();
        }
    }
}
