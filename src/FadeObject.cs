/*
 * Shows and hides a UI object by tweening its alpha and local position together with HOTween. Show
 * starts transparent and offset, then moves to the position recorded at first initialisation. Hide
 * moves away from there while fading out. Alpha is written to every UIPanel underneath and only to
 * widgets not drawn by one of those panels, so each widget is faded once. InitWidgets runs lazily
 * on the first Show or Hide, and can be called again after children change.
 */
using System.Collections.Generic;

using UnityEngine;

using Beltelio.Scene;
using HOTween=Holoville.HOTween;

/// <summary>
/// タグを自動生成しない。
/// ベタ打ちで問題あっても、何も制御しない。
/// </summary>
public class FadeObject : BaseScript
{
    /// <summary>
    /// For Show, TopToBottom starts _showDistance above the origin and moves down, and BottomToTop
    /// starts below it and moves up.
    /// </summary>
    [SerializeField] private Direction  _showDirection;
    [SerializeField] private float      _showDistance   = 100f;
    [SerializeField] private float      _showDuration   = 0.3f;
    [SerializeField] private HOTween.EaseType _showEaseType   = HOTween.EaseType.EaseInOutCubic;

    /// <summary>
    /// For Hide, BottomToTop ends _hideDistance above the origin and TopToBottom ends below it.
    /// Example: origin y 0, distance 100, BottomToTop ends at y 100.
    /// </summary>
    [SerializeField] private Direction  _hideDirection;
    [SerializeField] private float      _hideDistance   = 100f;
    [SerializeField] private float      _hideDuration   = 0.4f;
    [SerializeField] private HOTween.EaseType _hideEaseType   = HOTween.EaseType.EaseInBack;
    
    private UIPanel[]                   _uiPanels;
    private List<UIWidget>              _uiWidgets;
    private bool                        _isInited   = false;   
    private Vector3                     _originPosition;
    private Transform                   _cacheTransform;
    /// <summary>
    /// HOTween animates tweenAlpha and tweenPosition by name in Show and Hide.
    /// </summary>
    private float                       _tweenAlpha = 1f;
    private OnComplete                  _onShowComplete;
    private OnComplete                  _onHideComplete;

    #region ENUM

    public enum Direction
    {
        TopToBottom,
        BottomToTop,
    }

    public delegate void OnComplete();

    #endregion

    #region PUBLIC_PROPERTIES

    public float tweenAlpha
    {
        get { return _tweenAlpha; }
        set
        {
            _tweenAlpha = value;
            // The setter walks the cached lists, so InitWidgets must have run before it is used.
            foreach (var item in _uiWidgets)
            {
                item.alpha = _tweenAlpha;
            }
            foreach (var item in _uiPanels)
            {
                item.alpha = _tweenAlpha;
            }
        }
    }

    public Vector3 tweenPosition
    {
        get { return _cacheTransform.localPosition; }
        set
        {
            _cacheTransform.localPosition = value;
        }
    }

    #endregion

    #region PUBLIC_METHODS

    public void InitWidgets()
    {
        // The origin is captured only on the first call, so running this again while the object is
        // offset mid-tween does not move its resting point.
        if (!_isInited)
        {
            _cacheTransform = transform;
            _originPosition = _cacheTransform.localPosition;
        }

        _uiPanels = GetComponentsInChildren<UIPanel>(true);
        _uiWidgets = new List<UIWidget>(GetComponentsInChildren<UIWidget>(true));

        // The index advances only when nothing was removed, so the element shifted into place by
        // RemoveAt is not skipped.
        for (int i = 0; i < _uiWidgets.Count; )
        {
            if(IsChildOfPanels(_uiWidgets[i]))
            {
                _uiWidgets.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        _isInited = true;
    }

    // UIPanelのチルドレンかどうかを判定する。
    private bool IsChildOfPanels(UIWidget widget)
    {
        // Widgets with no panel stay in the list, and so does every widget when no panels were
        // found.
        if (_uiPanels != null && _uiPanels.Length > 0 && widget.panel != null)
        {
            foreach (var panel in _uiPanels)
            {
                if (widget.panel == panel)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void Show(OnComplete onComplete = null)
    {
        _onShowComplete = onComplete;
        // Show activates the object, but Hide never deactivates it; that is left to the caller or
        // onComplete.
        gameObject.SetActive(true);

        if (!_isInited)
        {
            InitWidgets();
        }

        // Show always restarts from fully transparent at the show offset, whatever state the
        // object was in.
        tweenAlpha      = 0f;
        tweenPosition   = GetShowPosition();
        HOTween.HOTween.Kill(this);
        HOTween.HOTween.To(this, _showDuration, new HOTween.TweenParms()
            .Prop("tweenAlpha",     1)
            .Prop("tweenPosition",  _originPosition)
            .Ease(_showEaseType)
            .OnComplete(OnShowComplete));
    }

    private void OnShowComplete()
    {
        if (_onShowComplete != null)
        {
            _onShowComplete();
        }
    }

    public void Hide(OnComplete onComplete = null)
    {
        if (!_isInited)
        {
            InitWidgets();
        }

        _onHideComplete = onComplete;
        // Hide starts from the current alpha and position rather than resetting them.
        Vector3 toPos = GetHidePosition();
        HOTween.HOTween.Kill(this);
        HOTween.HOTween.To(this, _hideDuration, new HOTween.TweenParms()
            .Prop("tweenAlpha",     0)
            .Prop("tweenPosition",  toPos)
            .Ease(_hideEaseType)
            .OnComplete(OnHideComplete));
    }

    private void OnHideComplete()
    {
        if (_onHideComplete != null)
        {
            _onHideComplete();
        }
    }
    #endregion

    #region PRIVATE_METHODS

    private Vector3 GetHidePosition()
    {
        Vector3 hidePosition = _originPosition;

        if (_hideDirection == Direction.BottomToTop)
        {
            hidePosition += new Vector3(0f, _hideDistance, 0f);
        }
        else
        {
            hidePosition -= new Vector3(0f, _hideDistance, 0f);
        }
        return hidePosition;
    }

    private Vector3 GetShowPosition()
    {
        Vector3 showPosition = _originPosition;

        if (_showDirection == Direction.BottomToTop)
        {
            showPosition -= new Vector3(0f, _showDistance, 0f);
        }
        else
        {
            showPosition += new Vector3(0f, _showDistance, 0f);
        }
        return showPosition;
    }

    #endregion

}
