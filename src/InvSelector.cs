/*
 * Slides and fades a UI panel in and out, and passes mode choices from a ModeSelector on the same
 * object to whoever set OnSelectedFunc. Awake records the resting local position, then hooks the
 * selector's callback before calling its Init. FadeIn activates the object, places it 500 units to
 * the right and tweens alpha and position back to rest. FadeOut tweens the same way in reverse and
 * deactivates the object once AnimateTime has passed. Both return the coroutine so callers can
 * yield on it.
 */
using System.Collections;
using UnityEngine;

public class InvSelector : MonoBehaviour
{

    private ModeSelector _modeSelector;

    private Vector3 _initPosition;

    public delegate void OnItemViewClick();
    public OnItemViewClick OnItemViewClickFunc;

    public delegate void OnSelectedInvMode(InvModes mode);
    public OnSelectedInvMode OnSelectedFunc;

    public float AnimateTime = 0.3f;

    public float WaitStepTime = 0.15f;

    private InvModes _invMode;

    private UIPanel _uiPanel;

    public UITweener.Method Method;

    public bool DebugEnable = true;

    private void Awake()
    {
        // Resting position that both fades use; it is read here, before any tween has moved the
        // object.
        _initPosition = transform.localPosition;
        _modeSelector = GetComponent<ModeSelector>();
        _uiPanel = GetComponent<UIPanel>();

        _modeSelector.SelectedFunc = (view) =>
        {
            // The view id is cast straight to InvModes, so a view whose ViewId equals
            // (int)InvModes.RoomMode selects RoomMode.
            int vid = view.ViewId;
            DebugLog("ModeSelector Selected ViewID: {0}", vid);
            if (vid != (int) InvModes.SingleMode && vid != (int) InvModes.RoomMode)
            {
                Debug.LogError("Invalid View Id");
            }

            _invMode = (InvModes)vid;

            DebugLog("Selected InvModes: {0}", _invMode);

            if (OnSelectedFunc == null)
            {
                Debug.LogError("OnSelectedFunc Not Setup!!!");
            }
            OnSelectedFunc(_invMode);
        };
        _modeSelector.Init();
    }

    #region Interface

    public void OnItemClick()
    {
        if (OnItemViewClickFunc != null)
        {
            OnItemViewClickFunc();
        }
    }

    public void Hide()
    {
        // A zero duration sets alpha to 0 at once, so the next FadeIn starts from fully
        // transparent.
        TweenAlpha.Begin(_uiPanel.gameObject, 0f, 0f);

        gameObject.SetActive(false);
    }

    public Coroutine FadeIn()
    {
        gameObject.SetActive(true);
        return StartCoroutine(IEFadeIn());
    }

    private IEnumerator IEFadeIn()
    {
        TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 1f);


        // For example, a resting x of 0 starts the panel at x 500 and slides it left to 0.
        var fadeinPos = new Vector3(_initPosition.x + 500, _initPosition.y, _initPosition.z);

        transform.localPosition = fadeinPos;

        var tw = TweenPosition.Begin(gameObject, AnimateTime, _initPosition);
        tw.method = Method;

        yield return new WaitForSeconds(AnimateTime);
    }

    public Coroutine FadeOut()
    {
        // An object that is already inactive gets no tween and returns null; yielding on null in a
        // coroutine waits one frame.
        if (!gameObject.activeSelf)
        {
            return null;
        }

        return StartCoroutine(IEFadeOut());
    }

    private IEnumerator IEFadeOut()
    {
        TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 0f);

        var fadeToPos = new Vector3(_initPosition.x + 500, _initPosition.y, _initPosition.z);

        var tw = TweenPosition.Begin(gameObject, AnimateTime, fadeToPos);
        tw.method = Method;

        yield return new WaitForSeconds(AnimateTime);

        // Deactivation comes after the wait so the fade and slide are seen to finish.
        gameObject.SetActive(false);
    }

    #endregion

    #region Util

    private void DebugLog(string format, params object[] args)
    {
        if (DebugEnable)
        {
            Debug.Log(string.Format("[InvSelector]" + format, args));
        }
    }

    #endregion
}
