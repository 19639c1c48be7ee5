/*
 * Shows a character's name sprite and four stat sliders, and slides the panel in and out with a
 * fade. Awake records the starting local position, and both fades move between that position and a
 * point 80 units to its left. The position set in the scene is therefore the resting one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Beltelio;

public class CharaInfoView : MonoBehaviour, IFadeIn
{
    public bool EnableDebug;

    public UITweener.Method Method;
    public InfoName InfoName;
    public FillSlider AttackSlider;
    public FillSlider SpeedSlider;
    public FillSlider DefenseSlider;
    public FillSlider PointSlider;

    private Vector3 _initPosition;
    private UIPanel _uiPanel;

    CharaData _data;

    public float AnimateTime = 0.3f;

    private void Awake() {

        _initPosition = transform.localPosition;
        _uiPanel = GetComponent<UIPanel>();
    }

    public CharaData Data
    {
        get { return _data; }

        set
        {
            _data = value;
            // Sprite names are 1-based: Id 0 uses "name_1@sprite". The stat values come from
            // CharaData's properties, so they follow the data's current TexId.
            InfoName.Value = string.Format("name_{0}@sprite", _data.Id + 1);
            AttackSlider.Value = _data.Attack;
            SpeedSlider.Value = _data.Speed;
            DefenseSlider.Value = _data.Defense;
            PointSlider.Value = _data.Point;
        }
    }

    public void Hide()
    {
        var panel = GetComponent<UIPanel>();

        TweenAlpha.Begin(panel.gameObject, 0, 0);

        gameObject.SetActive(false);
    }

    private IEnumerator IEFadeOut()
    {
        var tweenAlpha = TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 0);
        tweenAlpha.method = Method;

        Vector3 fadeToPosition = new Vector3(_initPosition.x - 80, _initPosition.y, _initPosition.z);
        var tweenPosition = TweenPosition.Begin(gameObject, AnimateTime, fadeToPosition);
        tweenPosition.method = Method;
        yield return new WaitForSeconds(AnimateTime);
        // Because the panel is deactivated here, a later FadeOut on the hidden panel returns null,
        // and a caller yielding on that waits only one frame.
        gameObject.SetActive(false);
    }

    public Coroutine FadeOut()
    {
        if (!gameObject.activeSelf)
        {
            return null;
        }
        return StartCoroutine(IEFadeOut());
    }

    private IEnumerator IEFadeIn()
    {
        var tweenAlpha = TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 1);
        tweenAlpha.method = Method;

        // The panel is snapped to the left offset before tweening back, so every fade-in starts
        // from the same place, whatever its last position.
        transform.localPosition = new Vector3(_initPosition.x - 80, _initPosition.y, _initPosition.z);
        var tweenPosition = TweenPosition.Begin(gameObject, AnimateTime, _initPosition);
        tweenPosition.method = Method;
        yield return new WaitForSeconds(AnimateTime);
    }

    public Coroutine FadeIn()
    {
        gameObject.SetActive(true);
        return StartCoroutine(IEFadeIn());
    }
}
