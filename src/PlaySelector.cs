/*
 * Slides and fades a play-mode selection panel, moving it in from and out to a point 500 units
 * right of its resting spot, and turns a ModeSelector choice into a PlayModes value passed to
 * OnSelectedFunc. Awake records the rest position, fetches the ModeSelector and UIPanel on the
 * same object, installs the selection callback and only then calls Init on the selector.
 */
using UnityEngine;
using System.Collections;

public class PlaySelector : MonoBehaviour
{
    public UITweener.Method Method;
    public delegate void OnSelectedPlayMode(PlayModes mode);
    public delegate void OnItemViewClick();
    public OnSelectedPlayMode OnSelectedFunc;
    public OnItemViewClick OnItemViewClickFunc;
    public bool DebugEnable = true;
    public float AnimateTime = 0.3f;
    public float WaitStepTime = 0.15f;

    private ModeSelector _modeSelector;
    private Vector3 _initPosition;
    private PlayModes _playMode;
    private UIPanel _uiPanel;

    void Awake()
    {
        _initPosition = transform.localPosition;
        _modeSelector = GetComponent<ModeSelector>();
        _uiPanel = GetComponent<UIPanel>();

        // A view's ViewId is cast straight to PlayModes, so ViewId 0, 1 and 2 map to the enum
        // members with those underlying values.
        _modeSelector.SelectedFunc = (view) =>
        {
            var viewId = view.ViewId;
            DebugLog("ModeSelector Selected ViewID: {0}", viewId);

            if (viewId < 0 || viewId > 2)
            {
                Debug.LogError("Invalid View Id");
            }

            _playMode = (PlayModes)viewId;
            DebugLog("Selected PlayModes: {0}", _playMode);

            if (OnSelectedFunc == null)
            {
                Debug.LogError("OnSelectedFunc Not Setup!!!");
            }
            OnSelectedFunc(_playMode);
        };

        // The callback is assigned before Init, so it is already in place when the selector is
        // initialized.
        _modeSelector.Init();
    }

    public void OnItemClick()
    {
        if (OnItemViewClickFunc != null)
        {
            OnItemViewClickFunc();
        }
    }

    /// <summary>
    /// A zero-duration alpha tween makes the panel fully transparent at once, so the next FadeIn
    /// starts from invisible.
    /// </summary>
    public void Hide()
    {
        TweenAlpha.Begin(_uiPanel.gameObject, 0.0f, 0.0f);
        gameObject.SetActive(false);
    }

    public void Reset()
    {
    }

    /// <summary>
    /// The object is activated before StartCoroutine because Unity cannot start a coroutine on an
    /// inactive GameObject.
    /// </summary>
    public Coroutine FadeIn()
    {
        gameObject.SetActive(true);
        return StartCoroutine(IEFadeIn());
    }

    /// <summary>
    /// Jumps the panel 500 units right, then tweens it back to rest while alpha goes to 1; the two
    /// waits add up to AnimateTime, which is 0.225 + 0.075 = 0.3 s by default.
    /// </summary>
    private IEnumerator IEFadeIn()
    {
        TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 1.0f);
        transform.localPosition = new Vector3(_initPosition.x + 500, _initPosition.y, _initPosition.z);
        var tweenPosition = TweenPosition.Begin(gameObject, AnimateTime, _initPosition);
        tweenPosition.method = Method;

        yield return new WaitForSeconds(AnimateTime * 0.75f);

        yield return new WaitForSeconds(AnimateTime * 0.25f);
    }

    /// <summary>
    /// Returns null when the panel is already inactive, so a caller yielding on the result just
    /// continues on the next frame.
    /// </summary>
    public Coroutine FadeOut()
    {
        if (!gameObject.activeSelf)
        {
            return null;
        }

        return StartCoroutine(IEFadeOut());
    }

    /// <summary>
    /// Reverse of IEFadeIn: moves 500 units right and fades alpha to 0, then deactivates the panel
    /// once AnimateTime has passed.
    /// </summary>
    private IEnumerator IEFadeOut()
    {
        TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 0.0f);
        var fadeToPosition = new Vector3(_initPosition.x + 500, _initPosition.y, _initPosition.z);
        var tweenPosition = TweenPosition.Begin(gameObject, AnimateTime, fadeToPosition);
        tweenPosition.method = Method;
        yield return new WaitForSeconds(AnimateTime);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Messages get the [PlaySelector] prefix and are printed only when DebugEnable is true.
    /// </summary>
    private void DebugLog(string format, params object[] args)
    {
        if (DebugEnable)
        {
            var msg = string.Format("[PlaySelector]" + format, args);
            Debug.Log(msg);
        }
    }
}
