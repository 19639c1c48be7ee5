/*
 * Slides a menu panel in and out along x with HOTween, shows an overlay while it is open, flips an
 * arrow icon, and sends each menu button press to a scene or an application action. Start must run
 * first, because it records the panel's resting position, which Hide and the slide-out tween both
 * return to. Each slide sets _isFolding when it starts, and the tween's completion callback clears
 * it and sets _isFoldOut. OnPrev reads both flags so it only closes a menu that has finished
 * opening. OnHelp slides the menu shut first and opens a help window picked from the lobby view's
 * state only after that wait ends.
 */
using Holoville.HOTween;
using Beltelio;
using UnityEngine;
using System;
using System.Collections;


public class MenuPanelView : MonoBehaviour,IFadeIn
{
    public bool DebugEnable = true;

    public EaseType Method;

    public GameObject OverLay;

    public Transform MenuArrow;

    public Transform MenuPanel;

    public float AnimateTime = 0.25f;

    private Vector3 _initPosition;

    private Tweener _tweener;

    /// <summary>
    /// True only after the slide-in tween has completed, and false again once the slide-out tween
    /// completes.
    /// </summary>
    private bool _isFoldOut;
    public bool IsFoldOut { get { return _isFoldOut; } }

    /// <summary>
    /// True from the start of either slide until that slide's tween reaches OnComplete.
    /// </summary>
    private bool _isFolding;

    private LobiView _lobiView;

    // Use this for initialization
    private void Start()
    {
        _isFoldOut = false;
        _isFolding = false;

        OverLay.SetActive(false);

        // The resting position is captured once here. Slide-in targets this plus 210 on x, and
        // slide-out returns here.
        _initPosition = MenuPanel.localPosition;

        _lobiView = SingleInstance<LobiView>.Instance;
    }

    public void Hide()
    {
        // Snaps back at once, without a tween, and leaves _isFoldOut and _isFolding as they are.
        MenuPanel.localPosition = _initPosition;
        OverLay.SetActive(false);
    }

    #region Animation

    public Coroutine FadeIn()
    {
        return StartCoroutine(IEFadeIn());
    }
    /// <summary>
    /// The IFadeIn coroutine does nothing except wait one frame.
    /// </summary>
    IEnumerator IEFadeIn()
    {
        yield return null;
    }

    public Coroutine FadeInMenu()
    {
        return StartCoroutine(IEFadeInMenu());
    }

    private IEnumerator IEFadeInMenu()
    {
        _isFolding = true;

        // For example, a resting position of (-300, 0, 0) gives a target of (-90, 0, 0).
        var fadeToPosition = _initPosition + new Vector3(210.0f, 0, 0);

        // While sliding in, the arrow keeps its normal scale. It is mirrored on x only once the
        // panel is fully open.
        MenuArrow.localScale = new Vector3(1, 1, 1);
        OverLay.SetActive(true);

        _tweener = Holoville.HOTween.HOTween.To(MenuPanel.transform, AnimateTime, new TweenParms()
                .Prop("localPosition", fadeToPosition)
                .Ease(Method)
                .OnComplete(() =>
                {
                    _isFoldOut = true;
                    _isFolding = false;
                    MenuArrow.localScale = new Vector3(-1, 1, 1);
                }));
        // The coroutine ends after AnimateTime, about when the tween finishes, so a caller can
        // yield on the returned Coroutine.
        yield return new WaitForSeconds(AnimateTime);
    }

    public Coroutine FadeOutMenu(Action onComplete = null)
    {
        return StartCoroutine(IEFadeOutMenu(onComplete));
    }
    private IEnumerator IEFadeOutMenu(Action onComplete = null)
    {
        _isFolding = true;

        MenuArrow.localScale = new Vector3(-1, 1, 1);
        _tweener = Holoville.HOTween.HOTween.To(MenuPanel.transform, AnimateTime, new TweenParms()
                .Prop("localPosition", _initPosition)
                .Ease(Method)
                .OnComplete(() =>
                {
                    _isFolding = false;
                    _isFoldOut = false;
                    MenuArrow.localScale = new Vector3(1, 1, 1);
                    OverLay.SetActive(false);
                }));
        // onComplete runs after this fixed wait, separately from the tween's own callback. This is
        // why OnHelp's window appears only after the panel has slid back.
        yield return new WaitForSeconds(AnimateTime);

        if (onComplete != null)
        {
            onComplete();
        }
    }
    #endregion //Animation

    #region Menu
    public void OnPrev()
    {
        // Presses are ignored while the menu is closed or still sliding.
        if (_isFoldOut && !_isFolding)
        {
            Sound.SE("6");
            FadeOutMenu();
        }
    }
    public void OnMenuArrow()
    {
        Sound.SE("6");
        if (!_isFoldOut)
        {
            FadeInMenu();
        }
        else
        {
            FadeOutMenu();
        }
    }

    public void OnOverlay()
    {
        Sound.SE("6");
        FadeOutMenu();
    }

    public void OnSetting()
    {
        Singleton<SceneManager>.Instance.AddScene<SettingWindow>();
    }

    public void OnExchange()
    {
        Singleton<SceneManager>.Instance.AddScene<ExchangeHeartWindow>();
    }

    public void OnProfile()
    {
        Singleton<SceneManager>.Instance.AddScene<ProfileWindow>();
    }

    public void OnSignOut()
    {
        ApplicationLogic.Instance.SignOut();
        // Signs out before switching to the top scene, so the new scene starts after the sign-out
        // call has run.
        Singleton<SceneManager>.Instance.ChangeScene<TopScene>(false, true);
    }

    public void OnMission()
    {
        ApplicationLogic.Instance.ShowAchievements();
    }

    public void OnRanking()
    {
        ApplicationLogic.Instance.ShowLeaderBoard();
    }

    public void OnMovie()
    {
    }

    public void OnHelp()
    {
        // Only the CharaSelect and PlaySelect states open a help window. Any other state does
        // nothing and leaves the menu as it is.
        switch (_lobiView.ViewState)
        {
            case LobiViewStates.CharaSelect:
                FadeOutMenu(() =>
                {
                    Singleton<SceneManager>.Instance.AddScene<HelpWindow1>();
                });
                break;

            case LobiViewStates.PlaySelect:
                FadeOutMenu(() =>
                {
                    Singleton<SceneManager>.Instance.AddScene<HelpWindow2>();
                });
                break;

            default:
                break;
        }
    }

    public void OnGift()
    {
        Singleton<SceneManager>.Instance.AddScene<ShareWindow>();
    }

    public void OnSupport()
    {
        Singleton<SceneManager>.Instance.AddScene<SupportPoupWindow>();
    }

    public void OnTerm()
    {
        Application.OpenURL("http://game.example/terms.html");
    }

    public void OnCommunity()
    {
        CommunityBridge.officialCommunityHandler();
    }

    #endregion //Menu

    #region DebugLog
    private void DebugLog(string format, params object[] args)
    {
        if (DebugEnable)
        {
            // The tag is joined to the format string before formatting, so any placeholders in
            // format are still filled from args.
            Debug.Log(string.Format("[MenuPanelView]" + format, args));
        }
    }

    #endregion //DebugLog
}
