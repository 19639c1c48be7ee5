/*
 * The lobby's top bar: the info bar with the player's coins and hearts (and the time to the next
 * heart), which slides down from above the screen, and the title of the current screen (result,
 * play mode or friend mode), which fades in and out. Awake records the info bar's position as its
 * resting one.
 */
using System;
using System.Collections;
using UnityEngine;

public class TopbarView : MonoBehaviour
{
    public UITweener.Method Method;
    public float AnimateTime = 0.25f;

    public Transform InfoBar;
    public InfoCoint InfoCoin;
    public InfoHeart InfoHeart;

    public UIWidget ResultTitleText;
    public UIWidget PlayModeTitleText;
    public UIWidget VsFriendModeTitleText;

    private Vector3 _infoBarInitPos;
    private UIWidget _activeTitleText;

    void Awake()
    {
        _infoBarInitPos = InfoBar.localPosition;
    }

    public void Hide()
    {
        // Parks the bar 200 units above its resting place, so the next FadeInInfoBar slides it
        // down from there; this relies on Awake having recorded the resting position first.
        InfoBar.localPosition = _infoBarInitPos + new Vector3(0, 200, 0);
        InfoBar.gameObject.SetActive(false);

        ResultTitleText.gameObject.SetActive(false);
        PlayModeTitleText.gameObject.SetActive(false);
        VsFriendModeTitleText.gameObject.SetActive(false);
        // With no active title, FadeOutTitleText does nothing until a title is faded in again.
        _activeTitleText = null;
    }

    /// <summary>
    /// Reads the totals from the loaded app data each time, so call it again after coins or hearts
    /// change.
    /// </summary>
    public void UpdateInfoBar()
    {
        UserData userData = Beltelio.Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
        InfoCoin.Value = userData.TotalCoins();
        InfoHeart.Value = userData.TotalHearts();
    }

    public void UpdateRecoveryTime(TimeSpan time)
    {
        InfoHeart.RemainTime = time;
    }

    public Coroutine FadeInInfoBar()
    {
        return StartCoroutine(IEFadeInInfoBar());
    }

    /// <summary>
    /// The tween starts from wherever the bar is now, so a bar already at rest does not move; the
    /// wait lets a caller yielding on the returned Coroutine resume once the slide has had
    /// AnimateTime.
    /// </summary>
    private IEnumerator IEFadeInInfoBar()
    {
        InfoBar.gameObject.SetActive(true);
        UpdateInfoBar();

        var tweener = TweenPosition.Begin(InfoBar.gameObject, AnimateTime, _infoBarInitPos);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);
    }

    public void FadeInResultTitleText()
    {
        FadeInTitleText(ResultTitleText);
    }

    public void FadeInPlayModeTitleText()
    {
        FadeInTitleText(PlayModeTitleText);
    }

    public void FadeInVsFriendModeTitleText()
    {
        FadeInTitleText(VsFriendModeTitleText);
    }

    public void FadeOutTitleText()
    {
        if (_activeTitleText == null)
        {
            return;
        }

        // The field is cleared before the fade-out finishes, so a title faded in during these
        // AnimateTime seconds becomes active and is not hidden by this coroutine.
        StartCoroutine(IEFadeOutTitleText(_activeTitleText));
        _activeTitleText = null;
    }

    private void FadeInTitleText(UIWidget titleText)
    {
        // Another title showing is hidden at once, without a fade; fading in the same title again
        // restarts it from alpha 0.
        if (_activeTitleText != null && _activeTitleText != titleText)
        {
            _activeTitleText.gameObject.SetActive(false);
        }
        _activeTitleText = titleText;

        titleText.gameObject.SetActive(true);
        titleText.alpha = 0f;
        var tweener = TweenAlpha.Begin(titleText.gameObject, AnimateTime, 1f);
        tweener.method = Method;
    }

    private IEnumerator IEFadeOutTitleText(UIWidget titleText)
    {
        var tweener = TweenAlpha.Begin(titleText.gameObject, AnimateTime, 0f);
        tweener.method = Method;
        yield return new WaitForSeconds(AnimateTime);

        // If this title was faded in again while it faded out, it is active once more and must
        // stay on. For example, FadeOutTitleText then FadeInResultTitleText 0.1 s later leaves the
        // result title shown.
        if (titleText != _activeTitleText)
        {
            titleText.gameObject.SetActive(false);
        }
    }
}
