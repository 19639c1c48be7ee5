/*
 * Shows the end-of-match panel. FadeIn applies the stored match result to the session statistics,
 * then slides the panel in from the right while fading it in. The update method for the match type
 * changes win counts, streaks, high scores, achievements, leaderboards and coins, saves, and
 * starts IEAnimate. IEAnimate plays the character animation, the effects and the counting numbers;
 * its final coin callback clears _isAnimating, which ends FadeIn's wait.
 */
using UnityEngine;
using System.Collections;

public class ResultView : MonoBehaviour
{
    /// <summary>
    /// Points needed per coin; coins are points divided by this with integer division.
    /// </summary>
    public const int VS_WORDBP_COIN = 100;
    public const int VS_FRIENDBP_COIN = 100;

    public bool DebugEnable = true;
    public float AnimateTime = 0.25f;
    public float BlendTime = 0.3f;
    public float AnimTime = 0.45f;
    public float WinEffectTime = 0.5f;
    public float LoseEffectTime = 0.2f;
    public float NumberEffectTime = 0.24f;
    public float BlinkTime = 0.15f;
    public int BlinkLoop = 4;
    public float WaitForCoinTime = 1f;

    public UITweener.Method Method;
    public Transform EffectParent;
    public GameObject WinEffectPrefab;
    public Transform CoinEffectPivot;
    public GameObject CoinEffectPrefab;

    public AnimatedNumber BashPoint;
    public AnimatedNumber TimeBonus;
    public AnimatedNumber WinBonus;
    public AnimatedNumber SeriesWinBonus;
    public AnimatedNumber TotalPoint;
    public AnimatedNumber TotalCoin;

    private Vector3 _initPosition;
    private UIPanel _uiPanel;
    /// <summary>
    /// Set by IEFadeIn and cleared only by the TotalCoin callback in IEAnimate, which is started by
    /// the two update methods.
    /// </summary>
    private bool _isAnimating;

    void Awake()
    {
        _initPosition = transform.localPosition;
        _uiPanel = GetComponent<UIPanel>();
    }

    public Coroutine FadeIn()
    {
        gameObject.SetActive(true);
        return StartCoroutine(IEFadeIn());
    }

    IEnumerator IEFadeIn()
    {
        var param = SingleInstance<LobiScene>.Instance.ResultParam;
        if (param.VsType == VsTypes.VsFriend)
        {
            UpdateDataVsFriend();
        }
        else if (param.VsType == VsTypes.VsWord)
        {
            UpdateDataVsWorld();
        }

        _isAnimating = true;

        TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 1f);
        // The panel starts 500 units to the right of its rest position and tweens back to it.
        transform.localPosition = new Vector3(_initPosition.x + 500, _initPosition.y, _initPosition.z);
        TweenPosition tweenPosition = TweenPosition.Begin(gameObject, AnimateTime, _initPosition);
        tweenPosition.method = Method;

        while (_isAnimating)
        {
            yield return null;
        }
    }

    public Coroutine FadeOut()
    {
        return StartCoroutine(IEFadeOut());
    }

    IEnumerator IEFadeOut()
    {
        TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 0f);
        Vector3 fadeToPosition = new Vector3(_initPosition.x + 500, _initPosition.y, _initPosition.z);
        TweenPosition tweenPosition = TweenPosition.Begin(gameObject, AnimateTime, fadeToPosition);
        tweenPosition.method = Method;

        // Waits out the tweens before deactivating, because deactivating the object also stops
        // coroutines running on it.
        yield return new WaitForSeconds(AnimateTime);

        gameObject.SetActive(false);
    }

    public void Hide()
    {
        // A zero-length alpha tween makes the panel transparent at once, so the next FadeIn starts
        // its fade from 0.
        TweenAlpha.Begin(_uiPanel.gameObject, 0f, 0f);
        gameObject.SetActive(false);
    }

    private void UpdateDataVsWorld()
    {
        var resultParam = SingleInstance<LobiScene>.Instance.ResultParam;
        var userData = Beltelio.Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
        var sessionData = Beltelio.Singleton<ApplicationDataLoader>.Instance.AppData.SessionData;
        var winMasterData = Beltelio.Singleton<WinningStreakMasterData>.Instance;

        // The streak count is updated before BPForWinCount, so the bonus reflects the streak that
        // includes this match, and a loss looks up streak 0.
        sessionData.WordBattles++;
        if (resultParam.IsWin)
        {
            sessionData.WorldWins++;
            sessionData.WStreakWins++;
        }
        else
        {
            sessionData.WStreakWins = 0;
        }

        int bpForWin = winMasterData.BPForWinCount(sessionData.WStreakWins);
        // For example, BP 250, HPBonus 80, WinBonus 100 and a streak bonus of 50 give 480 points,
        // and 480 / 100 gives 4 coins; 99 points would give 0 coins.
        int points = bpForWin + resultParam.BP + resultParam.HPBonus + resultParam.WinBonus;
        int getCoins = points / VS_WORDBP_COIN;
        // Read after the increment, so this is true only on the win that raised WorldWins from 0
        // to 1.
        bool isFirstWinWorld = sessionData.WorldWins == 1;

        if (points > sessionData.WHighScore)
        {
            sessionData.WHighScore = points;
            Beltelio.Singleton<RankingManager>.Instance.UpdateHighScore(points);
        }

        if (resultParam.IsWin)
        {
            Beltelio.Singleton<AchvManager>.Instance.UpdateVsWorldWin(isFirstWinWorld);
            if (Beltelio.Singleton<AchvManager>.Instance.UnlockVsWorldWinCont(sessionData.WStreakNext,
                sessionData.WStreakWins))
            {
                // Advances the next streak goal only when the achievement call reports an unlock.
                sessionData.WStreakNext++;
            }
            Beltelio.Singleton<RankingManager>.Instance.UpdateHighWorldCont(sessionData.WStreakWins);
            Beltelio.Singleton<RankingManager>.Instance.UpdateTotalWorldWin(sessionData.WorldWins);
        }
        userData.FreeCoins += getCoins;

        // The streak bonus is passed as the seriesWinBonus display value.
        StartCoroutine(IEAnimate(resultParam.IsWin, resultParam.BP, resultParam.HPBonus, resultParam.WinBonus, bpForWin, points, getCoins));

        SingleInstance<TopbarView>.Instance.UpdateInfoBar();

        AppLogger.WriteResultEntry(string.Format("IsWin: {0}", resultParam.IsWin));

        ApplicationLogic.Instance.SaveDataToClound((success) =>
        {
            Debug.Log("[ResultView]: Save data to clound success="+success);
        });
    }

    private void UpdateDataVsFriend()
    {
        var resultParam = SingleInstance<LobiScene>.Instance.ResultParam;
        var userData = Beltelio.Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
        var sessionData = Beltelio.Singleton<ApplicationDataLoader>.Instance.AppData.SessionData;
        var winMasterData = Beltelio.Singleton<WinningStreakMasterData>.Instance;

        sessionData.FriendBattles++;
        if (resultParam.IsWin)
        {
            sessionData.FriendWins++;
            sessionData.FStreakWins++;
        }
        else
        {
            sessionData.FStreakWins = 0;
        }

        int bpForWin = winMasterData.BPForWinCount(sessionData.FStreakWins);
        int points = bpForWin + resultParam.BP + resultParam.HPBonus + resultParam.WinBonus;
        int getCoins = points / VS_FRIENDBP_COIN;
        // Counted after FriendWins++, as in the world variant; friend matches have no streak
        // achievement or leaderboard updates.
        bool isFirstWinFriend = sessionData.FriendWins == 1;

        if (points > sessionData.FHighScore)
        {
            sessionData.FHighScore = points;
            Beltelio.Singleton<RankingManager>.Instance.UpdateHighScore(points);
        }

        if (resultParam.IsWin)
        {
            Beltelio.Singleton<AchvManager>.Instance.UpdateVsFriendWin(isFirstWinFriend);
        }
        userData.FreeCoins += getCoins;

        StartCoroutine(IEAnimate(resultParam.IsWin, resultParam.BP, resultParam.HPBonus, resultParam.WinBonus, bpForWin, points, getCoins));

        SingleInstance<TopbarView>.Instance.UpdateInfoBar();

        AppLogger.WriteResultEntry(string.Format("IsWin: {0}", resultParam.IsWin));

        ApplicationLogic.Instance.SaveDataToClound((success) =>
        {
            Debug.Log("[ResultView]: Save data to clound success=" + success);
        });
    }

    IEnumerator IEAnimate(bool win, int point, int timeBonus, int winBonus, int seriesWinBonus, int toPoints, int toCoins)
    {
        // With the defaults this waits 0.25 × 0.3 = 0.075 s into the panel slide before the
        // character reacts.
        yield return new WaitForSeconds(AnimateTime * BlendTime);

        PlayCharaAnim();

        yield return new WaitForSeconds(AnimTime);

        if (win)
        {
            var charaCamera = SingleInstance<CharaCamera>.Instance;
            var cam3D = charaCamera.GetComponent<Camera>();
            Vector3 worldPos = charaCamera.Target.position;
            // Projects the character target from the 3D camera to screen space, then into the
            // effect camera's world space, so the 2D win effect appears over the character; z is
            // zeroed to put it on the effect plane.
            Vector3 screenPos = cam3D.WorldToScreenPoint(worldPos);
            var cam2D = Beltelio.Singleton<CameraManager>.Instance.EffectCamera.GetComponent<Camera>();
            Vector3 toPos = cam2D.ScreenToWorldPoint(screenPos);
            toPos.z = 0f;
            
            var winEffect = Instantiate(WinEffectPrefab) as GameObject;
            winEffect.transform.parent = EffectParent;
            winEffect.transform.position = toPos;
            winEffect.transform.localScale = Vector3.one;

            yield return new WaitForSeconds(WinEffectTime);
        }
        else
        {
            yield return new WaitForSeconds(LoseEffectTime);
        }

        // The four rows get increasing second arguments from 0.2 to 0.55, each with the same
        // NumberEffectTime and sound.
        BashPoint.SetNumber(point, 0.2f, NumberEffectTime, () => { Sound.SE("11"); });
        TimeBonus.SetNumber(timeBonus, 0.35f, NumberEffectTime, () => { Sound.SE("11"); });
        WinBonus.SetNumber(winBonus, 0.45f, NumberEffectTime, () => { Sound.SE("11"); });
        SeriesWinBonus.SetNumber(seriesWinBonus, 0.55f, NumberEffectTime, () => { Sound.SE("11"); });

        bool finished = false;
        
        TotalPoint.SetNumber(toPoints, 0.8f, NumberEffectTime, () => { Sound.SE("11"); });
        TotalPoint.SetBlink(1f, BlinkTime, BlinkLoop, () =>
        {
            finished = true;
        });

        // Waits for TotalPoint's blink callback before any coin effect or coin count begins.
        while (!finished)
        {
            yield return null;
        }
        // The coin burst appears only when at least one coin was earned; the coin total is still
        // animated for 0.
        if (toCoins > 0)
        {
            var cameraUi3d = Beltelio.Singleton<CameraManager>.Instance.UI3DCamera.GetComponent<Camera>();
            Vector3 worldPosOfCoinEffect = CoinEffectPivot.position;
            Vector3 screenPosOfCoinEfefct = cameraUi3d.WorldToScreenPoint(worldPosOfCoinEffect);
            Camera cameraEffectUi2d = Beltelio.Singleton<CameraManager>.Instance.EffectCamera.GetComponent<Camera>();
            Vector3 toPosForCoin2DEffect = cameraEffectUi2d.ScreenToWorldPoint(screenPosOfCoinEfefct);
            toPosForCoin2DEffect.z = 0f;

            var coinEffect = Instantiate(CoinEffectPrefab) as GameObject;
            coinEffect.transform.parent = EffectParent;
            coinEffect.transform.position = toPosForCoin2DEffect;
            coinEffect.transform.localScale = Vector3.one;
        }

        TotalCoin.SetNumber(toCoins, WaitForCoinTime, NumberEffectTime, () =>
        {
            Sound.SE("12");
            // Ends FadeIn's waiting loop.
            _isAnimating = false;
        });
        TotalCoin.SetBlink(WaitForCoinTime + 0.2f, BlinkTime, BlinkLoop, () =>
        {

        });
    }

    private void PlayCharaAnim()
    {
        var charaAnim = SingleInstance<CharaAnim>.Instance;
        var resultParam = SingleInstance<LobiScene>.Instance.ResultParam;
        if (resultParam.IsWin)
        {
            charaAnim.PlayWin();
        }
        else
        {
            charaAnim.PlayLose();
        }
    }
}
