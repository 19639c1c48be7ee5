/*
 * Drives the lobby screen as a small state machine over LobiViewStates. Init runs as a coroutine:
 * it looks up the singleton sub-views and data, wires their selection and click callbacks, hides
 * everything, waits for the character model to load and then applies the saved character. The fade
 * coroutines show the views for one state. OnNext, OnPrev, OnRetry and OnChange move between
 * character, play-mode and invite selection, and PlayGame leaves the lobby. The callbacks and
 * navigation share _charaData, _charaInfo, _isLocked and _nextId, and IsFading blocks navigation
 * while a fade runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

public class LobiView : MonoBehaviour
{
    /// <summary>
    /// DebugLog writes only while this is true.
    /// </summary>
    public bool DebugEnable = true;

    public LobiViewStates ViewState
    {
        get { return _state; }
    }

    /// <summary>
    /// True in every state except CharaSelect, the first step of the lobby.
    /// </summary>
    public bool IsShouldBack
    {
        get { return _state != LobiViewStates.CharaSelect; }
    }

    /// <summary>
    /// Set by InvitationAccept and cleared by OnNext. While it is set, OnNext starts the accepted
    /// invitation game directly instead of opening play-mode selection.
    /// </summary>
    public bool IsPlayImmediate
    {
        get;
        private set;
    }

    /// <summary>
    /// A single flag rather than a counter: nested fade coroutines each set and clear it, so the
    /// first one to finish clears it for all of them. OnNext, OnPrev, OnRetry and OnChange do
    /// nothing while it is true.
    /// </summary>
    public bool IsFading
    {
        get;
        private set;
    }

    public InvModes InvMode
    {
        get { return _invMode; }
    }

    public PlayModes PlayMode
    {
        get { return _playMode; }
    }

    public CharaData CharaData
    {
        get { return _charaData; }
        set { _charaData = value; }
    }

    public int CharaId
    {
        // Reads through _charaData, so it needs LoadDefault (run by Init) to have set it.
        get { return _charaData.Id; }
    }

    ResultView _resultView;
    CharaView _charaView;
    CharaAnim _charaAnim;
    TexSelector _texSelector;
    CharaInfoView _infoView;
    CharaSelector _charaSelector;
    PlaySelector _playSelector;
    InvSelector _invSelector;
    TopbarView _topbarView;
    NavBarView _navbarView;
    BackgroundView _backgroundView;
    NavBarShop _navBarShop;
    CharaTextAnim _textAnim;
    EffectUI _effectUi;

    /// <summary>
    /// Current lobby step. FadeInView, InvitationAccept, FadeInInviteView and the navigation
    /// handlers write it; OnNext and OnPrev read it to pick the transition.
    /// </summary>
    LobiViewStates _state;

    InvModes _invMode;
    PlayModes _playMode;

    /// <summary>
    /// Kept by InvitationAccept until OnNext passes it into the AcceptInv game parameters.
    /// </summary>
    Invitation _invitaton;

    UserData _userData;
    SessionData _sessionData;
    /// <summary>
    /// Character shown and selected in the lobby. Its TexId holds the texture being previewed,
    /// which may be one the user does not own yet.
    /// </summary>
    CharaData _charaData;
    /// <summary>
    /// The user's ownership record for _charaData, or null while a character that is not owned is
    /// being previewed.
    /// </summary>
    CharaInfo _charaInfo;
    /// <summary>
    /// Count of texture ids the user owns for the current character. It is passed to the texture
    /// selector as its third argument and refreshed after each purchase.
    /// </summary>
    int _nextId;

    /// <summary>
    /// True while the previewed character is not owned.
    /// </summary>
    bool _isLocked;

    /// <summary>
    /// Returns at once; onComplete runs when the init coroutine ends, after the character model has
    /// loaded.
    /// </summary>
    public void Init(Action onComplete)
    {
        StartCoroutine(IEInit(onComplete));
    }

    IEnumerator IEInit(Action onComplete = null)
    {
        DebugLog("Init Start");
        // IsFading stays set after Init. Only a later fade coroutine clears it, so navigation
        // input is ignored until the lobby has first faded in.
        LockView();

        //get reference
        _resultView = SingleInstance<ResultView>.Instance;
        _charaView = SingleInstance<CharaView>.Instance;
        _infoView = SingleInstance<CharaInfoView>.Instance;
        _texSelector = SingleInstance<TexSelector>.Instance;
        _charaSelector = SingleInstance<CharaSelector>.Instance;
        _playSelector = SingleInstance<PlaySelector>.Instance;
        _invSelector = SingleInstance<InvSelector>.Instance;
        _topbarView = SingleInstance<TopbarView>.Instance;
        _navbarView = SingleInstance<NavBarView>.Instance;
        _backgroundView = SingleInstance<BackgroundView>.Instance;
        _navBarShop = SingleInstance<NavBarShop>.Instance;
        _textAnim = SingleInstance<CharaTextAnim>.Instance;
        _charaAnim = SingleInstance<CharaAnim>.Instance;
        _effectUi = SingleInstance<EffectUI>.Instance;

        _userData = Beltelio.Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
        _sessionData = Beltelio.Singleton<ApplicationDataLoader>.Instance.AppData.SessionData;

        //set events
        _playSelector.OnSelectedFunc = delegate(PlayModes playMode)
        {
            _playMode = playMode;
            // The play and invitation selectors share the navbar's ActiveViewIndex, each writing
            // its enum's integer value, so the most recent selection decides it.
            _navbarView.ActiveViewIndex = (int)playMode;
        };

        _invSelector.OnSelectedFunc = delegate(InvModes invMode)
        {
            _invMode = invMode;
            _navbarView.ActiveViewIndex = (int)invMode;
        };

        _charaSelector.OnSelectedFunc = delegate(CharaData charaData)
        {
            //change background
            _backgroundView.Set(charaData);

            // Before the switch, the outgoing character's TexId is put back: to 0 if it was a
            // locked preview, or to its saved owned texture otherwise. This keeps a previewed
            // texture from sticking to it.
            if (_isLocked)
            {
                _charaData.TexId = 0;
            }
            else
            {
                _charaData.TexId = _charaInfo.TexId;
            }

            _charaData = charaData;

            // An owned character loads its saved texture, lets the user continue and becomes the
            // session's using character. Any other character is only previewed, with the lock look
            // and a buy offer.
            if (_userData.IsHaveChara(_charaData.Id))
            {
                _charaSelector.UnlockSelectedItem();
                _textAnim.PlayTapToNext();
                _isLocked = false;

                _charaInfo = _userData.FindCharaById(_charaData.Id);
                _charaData.TexId = _charaInfo.TexId;
                _nextId = _charaInfo.TexIds.Count;
                _charaView.UpdateModel(_charaData, false);
                _texSelector.Set(_charaData, true, _nextId);

                _sessionData.UsingCharaId = _charaData.Id;
                _navbarView.FadeOutBuy();
            }
            else
            {
                _textAnim.PlayBuyMe();
                _isLocked = true;
                _charaInfo = null;
                _navbarView.FadeInBuy();
                _charaSelector.LockSelectedItem();

                _texSelector.Set(_charaData, false, 0);

                _charaView.UpdateModel(_charaData, true);
                // After a successful purchase, the ownership record is reloaded and the session
                // switches to the new character. Once the unlock effect finishes, the texture
                // selector, model and character selector switch to the unlocked look.
                _navBarShop.Set(_charaData, delegate(bool success) 
                {
                    if (success)
                    {
                        _charaInfo = _userData.FindCharaById(_charaData.Id);
                        _nextId = _charaInfo.TexIds.Count;

                        _textAnim.PlayTapToNext();

                        _topbarView.UpdateInfoBar();
                        _navbarView.FadeOutBuy();

                        //set default tex
                        _sessionData.UsingCharaId = _charaData.Id;

                        //play ef
                        _effectUi.PlayCharaUnlock(delegate() 
                        {
                            _texSelector.Set(_charaData, true, _nextId);
                            _charaView.UpdateModel(_charaData, false);
                            _charaSelector.UnlockSelectedItem();
                            //play sound
                            Sound.SE("16");
                        });
                    }
                });
            }
        };
        // Uses _charaData.TexId as the picked texture. An owned texture becomes the saved one at
        // once; otherwise the model shows the lock look and the shop offers that texture.
        _texSelector.OnSelectedFunc = delegate()
        {
            int charaTexId = _charaData.TexId;
            _infoView.Data = _charaData;
            if (_charaInfo.IsHaveTex(charaTexId))
            {
                _charaInfo.TexId = charaTexId;
                _charaView.UpdateTex(false);
                _navbarView.FadeOutBuy();
                _textAnim.PlayTapToNext();
                _charaSelector.UnlockSelectedItem();

            }
            else
            {
                _charaView.UpdateTex(true);
                _navbarView.FadeInBuy();
                _textAnim.PlayBuyMe();
                _charaSelector.LockSelectedItem();
                _navBarShop.Set(_charaData, charaTexId, delegate(bool success)
                {
                    if (success)
                    {
                        _topbarView.UpdateInfoBar();
                        _navbarView.FadeOutBuy();

                        // _nextId is refreshed from the ownership list after the purchase, before
                        // the unlock effect rebuilds the texture selector with it.
                        _nextId = _charaInfo.TexIds.Count;
                        _charaInfo.TexId = charaTexId;
                        _textAnim.PlayTapToNext();

                        //play ef
                        _effectUi.PlayCharaUnlock(delegate()
                        {
                            _charaView.UpdateTex(false);
                            _texSelector.Set(_charaData, true, _nextId);
                            _charaSelector.UnlockSelectedItem();
                            //play sound
                            Sound.SE("16");
                        });
                    }
                });
            }
        };

        _charaSelector.OnItemViewClickFunc = delegate() 
        {
            //check unlock
            int characId = _charaData.Id;
            int texId = _charaData.TexId;
            // Continuing needs both the character and its current texture to be owned; a locked
            // preview only replays the buy prompt.
            bool unlock = _userData.IsHaveChara(characId) && _userData.IsHaveTex(characId, texId);

            if (unlock)
            {
                _textAnim.HideTapToNext();
                _charaAnim.Smile(delegate() { });
                Sound.SE("15");
                // OnNext ignores this while a fade runs, but the smile and sound still play.
                OnNext();
            }
            else
            {
                _textAnim.PlayBuyMe();
            }
        };
        _playSelector.OnItemViewClickFunc = delegate() 
        {
            Sound.SE("5");
            OnNext();
        };
        _invSelector.OnItemViewClickFunc = delegate() 
        {
            OnNext();
        };

        StaminaManager staminaManager = Beltelio.Singleton<StaminaManager>.Instance;
        // Each stamina update refreshes the top bar's info and the time left until recovery.
        staminaManager.OnUpdateFunc = delegate(TimeSpan time) 
        {
            _topbarView.UpdateInfoBar();
            _topbarView.UpdateRecoveryTime(time);
        };

        InvitationManager invManager = Beltelio.Singleton<InvitationManager>.Instance;
        // An incoming invitation opens an InvArrivedWindow labelled with the inviter's display
        // name. Accepting goes through InvitationAccept; declining tells the invitation manager.
        invManager.OnReceivedFunc = delegate(Invitation inv) 
        {
            Beltelio.Singleton<SceneManager>.Instance.AddScene<InvArrivedWindow>
            (
                delegate() 
                {
                    InvArrivedWindow window = Beltelio.Singleton<SceneManager>.Instance.GetActiveScene<InvArrivedWindow>();
                    window.OnResult = delegate(bool accept) 
                    {
                        if (accept)
                        {
                            InvitationAccept(inv);
                        }
                        else 
                        {
                            Beltelio.Singleton<InvitationManager>.Instance.DeclineInv(inv);
                        }
                    };
                },
                inv.Inviter.DisplayName
            );
        };

        //init view
        _resultView.Hide();
        // Every view starts hidden; the fade coroutines later reveal only the ones the current
        // state uses.
        _topbarView.Hide();
        _navbarView.Hide();
        _playSelector.Hide();
        _invSelector.Hide();

        _charaView.Hide();
        _infoView.Hide();
        _texSelector.Hide();
        _charaSelector.Hide();

        //wait for chara nessesary
        _backgroundView.Hide();
        // LoadDefault runs only after this load coroutine completes.
        yield return _charaView.Load();

        //set default
        LoadDefault();
        // onComplete is held back to the end of the frame after defaults are applied.
        yield return new WaitForEndOfFrame();
        DebugLog("Init End");

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Restores the session's character. The saved id is looked up among the user's characters, and
    /// the id that lookup returns is written back to the session and logged next to the saved one,
    /// so the two can differ. The master entry for that id then gets the user's saved texture and
    /// is pushed to the texture selector, character selector, model and background.
    /// </summary>
    void LoadDefault()
    {
        int id = _sessionData.UsingCharaId;
        CharaMasterData master = Beltelio.Singleton<CharaMasterData>.Instance;

        _charaInfo = _userData.CharaById(id);
        _charaData = master.CharaById(_charaInfo.Id);

        _sessionData.UsingCharaId = _charaInfo.Id;
        AppLogger.Info(string.Format("UsingId={0} =>{1}", id, _sessionData.UsingCharaId), "LobiView");

        _isLocked = false;
        _nextId = _charaInfo.TexIds.Count;

        // The user's chosen texture overrides whatever TexId the master entry carries.
        _charaData.TexId = _charaInfo.TexId;

        _texSelector.Set(_charaData, true, _nextId);
        _charaSelector.Select(_charaData.Id);
        _charaView.SetData(_charaData);
        _backgroundView.Set(_charaData);
    }


    public void FadeIn(Action onComplete = null)
    {
        StartCoroutine(IEFadeIn(onComplete));
    }

    /// <summary>
    /// Fade-in for the CharaSelect state: background, info bar and model each finish before the
    /// next starts, then the character selection views follow.
    /// </summary>
    IEnumerator IEFadeIn(Action onComplete = null)
    {
        LockView();
        DebugLog("FadeIn Start");

        yield return _backgroundView.FadeIn();
        yield return _topbarView.FadeInInfoBar();
        yield return _charaView.FadeIn();
        yield return FadeInCharacterSelectViews();

        DebugLog("FadeIn End");
        ReleaseView();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Result and InvSelect have their own sequences. Every other state, PlaySelect included, is
    /// stored as CharaSelect and gets the default fade-in.
    /// </summary>
    public void FadeInView(Action onComplete = null, LobiViewStates state = LobiViewStates.CharaSelect)
    {
        LockView();
        _state = state;
        switch (_state)
        {
            case LobiViewStates.Result:
                StartCoroutine(IEFadeInResultView(onComplete));
                break;
            case LobiViewStates.InvSelect:
                StartCoroutine(IEFadeInInvitePlayMode(onComplete));
                break;
            default:
                _state = LobiViewStates.CharaSelect;
                StartCoroutine(IEFadeIn(onComplete));
                break;
        }
    }

    /// <summary>
    /// Hides everything at once with no animation, so onComplete runs before this returns.
    /// </summary>
    public void FadeOut(Action onComplete = null)
    {
        LockView();
        DebugLog("FadeOut Out");

        _resultView.Hide();
        _topbarView.Hide();
        _navbarView.Hide();
        _playSelector.Hide();
        _invSelector.Hide();

        _charaView.Hide();
        _infoView.Hide();
        _texSelector.Hide();
        _charaSelector.Hide();
        _backgroundView.Hide();

        DebugLog("FadeOut End");
        ReleaseView();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    void LockView()
    {
        IsFading = true;
    }

    void ReleaseView()
    {
        IsFading = false;
    }

    IEnumerator IEFadeInResultView(Action onComplete = null)
    {
        LockView();

        yield return _backgroundView.FadeIn();
        // The result title is not awaited and fades alongside the info bar.
        _topbarView.FadeInResultTitleText();
        yield return _topbarView.FadeInInfoBar();
        yield return _charaView.FadeIn();
        yield return _resultView.FadeIn();

        // The retry and change buttons appear only after the result view has finished fading in.
        _navbarView.FadeInRetry();
        _navbarView.FadeInChange();

        ReleaseView();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    IEnumerator IEFadeInInvitePlayMode(Action onComplete = null)
    {
        LockView();

        yield return _backgroundView.FadeIn();
        yield return _topbarView.FadeInInfoBar();
        yield return _charaView.FadeIn();
        _navbarView.FadeInBack();
        yield return FadeInVsFriendModeSelectViews();

        ReleaseView();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public Coroutine FadeInChangeCharaView(Action onComplete = null)
    {
        return StartCoroutine(IEFadeInChangeCharaView(onComplete));
    }

    /// <summary>
    /// Leaves the result screen in order: retry and change buttons first, then the result view,
    /// then character selection.
    /// </summary>
    IEnumerator IEFadeInChangeCharaView(Action onComplete = null)
    {
        LockView();

        _navbarView.FadeOutRetry();
        yield return _navbarView.FadeOutChange();
        _navbarView.FadeInBack();

        yield return _resultView.FadeOut();
        yield return FadeInCharacterSelectViews();

        ReleaseView();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public Coroutine FadeInCharacterSelectViews()
    {
        return StartCoroutine(IEFadeInCharacterSelectViews());
    }

    /// <summary>
    /// Re-selects _charaData in the selector so it matches the current character, and clears the
    /// back, next and title elements. The info and texture views fade in alongside; only the
    /// character selector's fade is awaited.
    /// </summary>
    IEnumerator IEFadeInCharacterSelectViews()
    {
        LockView();
        _charaAnim.SetLock(false);

        _charaSelector.Select(_charaData.Id);

        //navbar
        _navbarView.FadeOutBack();
        _navbarView.FadeOutNext();

        //topbar
        _topbarView.FadeOutTitleText();

        _navbarView.FadeOutTextView();
        _infoView.FadeIn();
        _texSelector.FadeIn();
        _playSelector.FadeOut();

        yield return _charaSelector.FadeIn();

        ReleaseView();
    }

    public Coroutine FadeInPlayModeSelectViews()
    {
        return StartCoroutine(IEFadeInPlayModeSelectViews());
    }

    /// <summary>
    /// The left-hand character views must finish fading out before the play-mode views come in.
    /// </summary>
    IEnumerator IEFadeInPlayModeSelectViews()
    {
        LockView();

        //left
        _infoView.FadeOut();
        _navbarView.FadeOutNext();
        _texSelector.FadeOut();
        yield return _charaSelector.FadeOut();

        //right
        _navbarView.FadeInBack();

        _topbarView.FadeInPlayModeTitleText();
        // The navbar text follows the current _playMode.
        _navbarView.SetPlayModeText(_playMode);
        _navbarView.FadeInPlayModeTextView();

        _invSelector.FadeOut();
        yield return _playSelector.FadeIn();

        ReleaseView();
    }

    public Coroutine FadeInVsFriendModeSelectViews()
    {
        return StartCoroutine(IEFadeInVsFriendModeSelectViews());
    }

    /// <summary>
    /// Shows the friend invitation step. The invite selector's fade is awaited while the play-mode
    /// selector fades out at the same time.
    /// </summary>
    IEnumerator IEFadeInVsFriendModeSelectViews()
    {
        LockView();
        _navbarView.FadeOutNext();

        _topbarView.FadeInVsFriendModeTitleText();
        _navbarView.SetInvModeText(_invMode);
        _navbarView.FadeInVsFriendModeTextView();

        _playSelector.FadeOut();
        yield return _invSelector.FadeIn();
        ReleaseView();
    }

    /// <summary>
    /// The arrival window's accept path calls this. From Result the lobby music restarts, and from
    /// any state other than CharaSelect the view jumps back to character selection. In CharaSelect
    /// no view change is needed, since IsPlayImmediate alone redirects the next OnNext.
    /// </summary>
    public void InvitationAccept(Invitation inv)
    {
        IsPlayImmediate = true;
        _invitaton = inv;
        if (_state == LobiViewStates.Result)
        {
            Sound.BGM("1");
        }

        if (_state != LobiViewStates.CharaSelect)
        {
            _state = LobiViewStates.CharaSelect;
            FadeInInvAcceptView();
        }
    }

    public void FadeInInvAcceptView(Action onComplete = null)
    {
        StartCoroutine(IEFadeInInvAcceptView(onComplete));
    }

    IEnumerator IEFadeInInvAcceptView(Action onComplete = null)
    {
        LockView();

        // Resets every view except the background and texture selector before rebuilding character
        // selection with a back button.
        _resultView.Hide();
        _topbarView.Hide();
        _navbarView.Hide();
        _playSelector.Hide();
        _invSelector.Hide();
        _charaView.Hide();
        _infoView.Hide();
        _charaSelector.Hide();

        _navbarView.FadeInBack();
        yield return _topbarView.FadeInInfoBar();
        yield return _charaView.FadeIn();
        yield return FadeInCharacterSelectViews();

        ReleaseView();
    }

    /// <summary>
    /// Does nothing when already in InvSelect, so repeated calls do not restart the fade.
    /// </summary>
    public void FadeInInviteView(Action onComplete = null)
    {
        //状態を見て戻してくればOK
        if (_state != LobiViewStates.InvSelect)
        {
            _state = LobiViewStates.InvSelect;
            StartCoroutine(IEFadeInInviteView(onComplete));
        }
    }

    IEnumerator IEFadeInInviteView(Action onComplete = null)
    {
        LockView();

        _resultView.Hide();
        _topbarView.Hide();
        _navbarView.Hide();
        _playSelector.Hide();
        _invSelector.Hide();
        _charaView.Hide();
        _infoView.Hide();
        _charaSelector.Hide();

        _navbarView.FadeInBack();
        yield return _topbarView.FadeInInfoBar();
        yield return _charaView.FadeIn();
        yield return FadeInVsFriendModeSelectViews();

        ReleaseView();
    }

    /// <summary>
    /// Advances one lobby step. The click sound plays before the IsFading check, so it sounds even
    /// when the press is ignored.
    /// </summary>
    public void OnNext()
    {
        Sound.SE("6");

        if (IsFading)
        {
            return;
        }

        if (_state == LobiViewStates.CharaSelect)
        {
            if (!IsPlayImmediate)
            {
                //ゲームプレイモードに移行
                FadeInPlayModeSelectViews();
                // The state changes right after the fade coroutine starts, not when it ends.
                _state = LobiViewStates.PlaySelect;
            }
            else
            {
                // Cleared first so the invitation game is launched only once.
                IsPlayImmediate = false;
                //誘われたゲームに直接移行
                NewGameParams newGameParamsInv = new NewGameParams();
                newGameParamsInv.NewGameType = NewGameTypes.AcceptInv;
                newGameParamsInv.NickName = _userData.NickName;
                newGameParamsInv.Win = _sessionData.FriendWins;
                newGameParamsInv.HighScore = _sessionData.FHighScore;
                newGameParamsInv.CharaData = _charaData;
                newGameParamsInv.Invitation = _invitaton;

                PlayGame(newGameParamsInv);
            }
        }
        else if (_state == LobiViewStates.PlaySelect)
        {
            // VS_World and Traning start a game straight away; VS_Friend moves on to the invite
            // step.
            switch (_playMode)
            {
                case PlayModes.VS_World: //マッチメークしにいく
                    NewGameParams newGameParams = new NewGameParams();
                    newGameParams.NewGameType = NewGameTypes.QuickMatch;
                    newGameParams.NickName = _userData.NickName;
                    newGameParams.Win = _sessionData.WorldWins;
                    newGameParams.HighScore = _sessionData.WHighScore;
                    newGameParams.CharaData = _charaData;

                    PlayGame(newGameParams);
                    break;
                case PlayModes.Traning: //練習
                    NewGameParams newGameParamsTraining = new NewGameParams();
                    newGameParamsTraining.NewGameType = NewGameTypes.Single;
                    newGameParamsTraining.CharaData = _charaData;
                    newGameParamsTraining.NickName = _userData.NickName;

                    PlayGame(newGameParamsTraining);
                    break;
                case PlayModes.VS_Friend: //フレンド決まったらやる
                    _state = LobiViewStates.InvSelect;
                    FadeInVsFriendModeSelectViews();
                    break;
            }
        }
        else if (_state == LobiViewStates.InvSelect)
        {
            // Invite starts a game that sends invitations; any other mode starts from the inbox.
            // Both carry the friend-match wins and high score.
            if (_invMode == InvModes.Invite)
            {
                NewGameParams newGameParams = new NewGameParams();
                newGameParams.NewGameType = NewGameTypes.Invite;
                newGameParams.CharaData = _charaData;
                newGameParams.NickName = _userData.NickName;
                newGameParams.Win = _sessionData.FriendWins;
                newGameParams.HighScore = _sessionData.FHighScore;
                PlayGame(newGameParams);

            }
            else
            {
                NewGameParams newGameParams = new NewGameParams();
                newGameParams.NewGameType = NewGameTypes.FromInbox;
                newGameParams.CharaData = _charaData;
                newGameParams.NickName = _userData.NickName;
                newGameParams.Win = _sessionData.FriendWins;
                newGameParams.HighScore = _sessionData.FHighScore;
                PlayGame(newGameParams);
            }
        }
    }

    /// <summary>
    /// Steps back one stage: Result and PlaySelect return to character selection, and InvSelect
    /// returns to play-mode selection. CharaSelect has no earlier step.
    /// </summary>
    public void OnPrev()
    {
        if (IsFading)
        {
            return;
        }

        if (_state == LobiViewStates.Result)
        {
            Sound.SE("6");
            Sound.BGM("1");

            _state = LobiViewStates.CharaSelect;
            FadeInChangeCharaView();
        }
        else if (_state == LobiViewStates.PlaySelect)
        {
            _state = LobiViewStates.CharaSelect;
            FadeInCharacterSelectViews();

            Sound.SE("6");
            Sound.SE("8");
        }
        else if (_state == LobiViewStates.InvSelect)
        {
            _state = LobiViewStates.PlaySelect;
            FadeInPlayModeSelectViews();
            Sound.SE("6");
            Sound.SE("8");
        }
    }

    /// <summary>
    /// Repeats the last game type using _lastNewGameParams, which an earlier PlayGame must have
    /// set. Single and the default case build fresh parameters with the current character; the
    /// three friend types return to the invite screen instead of starting a game.
    /// </summary>
    public void OnRetry()
    {
        if (IsFading)
        {
            return;
        }

        NewGameParams newGameParams = new NewGameParams();

        switch (_lastNewGameParams.NewGameType)
        {
            case NewGameTypes.Single:
                Sound.SE("5");
                //最新のキャラデータを使いたいので、新しく作って送る
                newGameParams.NewGameType = NewGameTypes.Single;
                newGameParams.CharaData = _charaData;
                newGameParams.NickName = _userData.NickName;
                PlayGame(newGameParams);
                break;
            case NewGameTypes.AcceptInv:
                Sound.SE("6");
                FadeInInviteView();
                Sound.BGM("1");
                break;
            case NewGameTypes.FromInbox:
                Sound.SE("6");
                FadeInInviteView();
                Sound.BGM("1");
                break;
            case NewGameTypes.Invite:
                Sound.SE("6");
                FadeInInviteView();
                Sound.BGM("1");
                break;
            // Any other type, such as QuickMatch, is retried as a quick match with world stats.
            default:
                Sound.SE("5");
                //最新のキャラデータを使いたいので、新しく作って送る
                newGameParams.NewGameType = NewGameTypes.QuickMatch;
                newGameParams.CharaData = _charaData;
                newGameParams.NickName = _userData.NickName;
                newGameParams.Win = _sessionData.WorldWins;
                newGameParams.HighScore = _sessionData.WHighScore;
                PlayGame(newGameParams);
                break;
        }
    }

    /// <summary>
    /// The sounds play before the IsFading check, so they play even when the change is ignored.
    /// </summary>
    public void OnChange()
    {
        Sound.SE("6");
        Sound.BGM("1");

        if (IsFading)
        {
            return;
        }

        _state = LobiViewStates.CharaSelect;
        FadeInChangeCharaView();
    }

    /// <summary>
    /// Static, so it outlives this instance and OnRetry can read the game that just ended.
    /// </summary>
    static NewGameParams _lastNewGameParams;

    /// <summary>
    /// Records the parameters for OnRetry, then leaves the lobby. Training goes straight to
    /// TutorialScene. Every other type needs enough stamina; otherwise only HeartInSufficientWindow
    /// is added and the lobby stays.
    /// </summary>
    void PlayGame(NewGameParams newGameParams)
    {
        _lastNewGameParams = newGameParams;

        if (newGameParams.NewGameType == NewGameTypes.Single)
        {
            SessionParams sessionParams = new SessionParams();
            sessionParams.VsType = VsTypes.TrainingMode;
            sessionParams.GameType = NewGameTypes.Single;
            sessionParams.SelfChara = _charaData;
            sessionParams.RivalChara = Beltelio.Singleton<CharaMasterData>.Instance.DataList[0];

            UserData user = Beltelio.Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
            List<CharaInfo> userCharaList = user.UsableCharaList();

            // Picks a random usable character other than the player's. Example: with usable ids 1
            // and 4 and self 1, it repeats until id 4 is drawn; with one usable character it exits
            // after one pass even if the rival equals self. The do-while runs at least once, so
            // the DataList[0] rival is always replaced.
            do
            {
                int idx = UnityEngine.Random.Range(0, userCharaList.Count);
                sessionParams.RivalChara = Beltelio.Singleton<CharaMasterData>.Instance.Find(userCharaList[idx].Id, true);
                sessionParams.RivalChara.TexId = 0; //旧アセットを使わないようにする
            }
            while (sessionParams.RivalChara.Id == sessionParams.SelfChara.Id && userCharaList.Count > 1);

            Beltelio.Singleton<SceneManager>.Instance.ChangeScene<TutorialScene>(sessionParams);
        }
        else
        {
            if (Beltelio.Singleton<StaminaManager>.Instance.IsEnough)
            {
                SingleInstance<SoundManager>.Instance.StopBGM();
                Beltelio.Singleton<SceneManager>.Instance.ChangeScene<WaitingScene>(newGameParams);
            }
            else
            {
                Beltelio.Singleton<SceneManager>.Instance.AddScene<HeartInSufficientWindow>();
            }
        }
    }

    void DebugLog(string format, params object[] args)
    {
        if (DebugEnable)
        {
            // The prefix is joined into the format string before formatting, so args fill the
            // caller's placeholders.
            Debug.Log(string.Format("[LobiView]" + format, args));
        }
    }
}
