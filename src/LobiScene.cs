/*
 * Lobby scene that runs its startup tasks one after another and then picks which lobby view state
 * to show, based on how the scene was entered. InitWithParam stores the entry type and game
 * result. InitAsync caches singletons and runs the queued tasks in a coroutine behind a clear
 * shield; only after that does it call the base InitAsync. StartScene picks the view state and
 * background music, ends the game session after a game, starts the stamina timer and fades the
 * view in. Preformat reverses the invitation, stamina and sound setup. LateUpdate sends Escape to
 * an open window, the menu, the view or a quit prompt.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

using Beltelio;

/// <summary>
/// Parameter object that InitWithParam expects; it is cast without a type check.
/// </summary>
public class EnterLobiParams
{
    public EnterLobiTypes EnterType;
    public ResultParams Result;
}


public class LobiScene : SceneRoot
{
    public bool DebugEnable = true;

    private ShieldManager ShieldManager;

    private ApplicationLogic AppLogic;

    private LobiView LobiView;
    private MenuPanelView MenuView;

    private InvitationManager InvitationManager;
    private StaminaManager StaminaManager;

    public bool IsFading
    {
        get;
        private set;
    }

    public EnterLobiTypes EnterType
    {
        get;
        private set;
    }

    public ResultParams ResultParam
    {
        get;
        private set;
    }

    public override void Awake()
    {
        base.Awake();

        // Stays true from Awake until the fade-in callback in StartScene clears it.
        IsFading = true;
        // Defaults used when InitWithParam supplies nothing: a WaitingRomm entry, which StartScene
        // maps to CharaSelect.
        EnterType = EnterLobiTypes.WaitingRomm;
        ResultParam = new ResultParams();
    }


    public override void InitWithParam(object sceneParam)
    {
        base.InitWithParam(sceneParam);

        var sParam = (EnterLobiParams)sceneParam;
        EnterType = sParam.EnterType;
        ResultParam = sParam.Result;
    }


    /// <summary>
    /// Tasks run in list order, and each must set _taskDone to true, at once or later, before the
    /// next task starts.
    /// </summary>
    private List<Action> InQueueTasks;
    private bool _taskDone;

    public override void InitAsync(Action onComplete)
    {
        InQueueTasks = new List<Action>();
        InQueueTasks.Add(DoInitLobiData);
        InQueueTasks.Add(DoInitLobiView);

        LobiView = SingleInstance<LobiView>.Instance;
        MenuView = SingleInstance<MenuPanelView>.Instance;

        ShieldManager = Singleton<ShieldManager>.Instance;
        AppLogic = ApplicationLogic.Instance;
        InvitationManager = Singleton<InvitationManager>.Instance;
        StaminaManager = Singleton<StaminaManager>.Instance;

        // Enabled here and disabled again in Preformat.
        InvitationManager.IsEnabled = true;

        // The shield stays up while the tasks run and is hidden just before the base InitAsync
        // reports completion.
        Singleton<ShieldManager>.Instance.DisplayClearShield();
        StartCoroutine(IEInitAsync(() =>
        {
            Singleton<ShieldManager>.Instance.HideClearShield();
            
            base.InitAsync(onComplete);
        }));
    }

    private int _debugTaskCounter = 0;
    private IEnumerator IEInitAsync(Action onComplete)
    {

        foreach (var startupTask in InQueueTasks)
        {
            // The flag is reset before the task runs, so a task that sets it at once, like
            // DoInitLobiData, moves on without waiting a frame.
            _taskDone = false;
            _debugTaskCounter++;
            startupTask();
            while (!_taskDone)
            {
                // Polls once per frame until the current task reports it is done.
                yield return null;
            }
        }
        onComplete();
    }

    private string LogMessage
    {
        get
        {
            string result = _taskDone ? "Loaded Character" : "Loading Character..";

            return result;
        }
    }

    private void DoInitLobiData()
    {
        _taskDone = true;
    }

    private void DoInitLobiView()
    {
        // This task finishes only when LobiView calls back from its Init.
        LobiView.Init(() => { _taskDone = true; });
    }

    public override void StartScene()
    {
        base.StartScene();

        LobiViewStates state;

        // WaitingRomm or any other type leads to CharaSelect. EndOfGame with ErrorState None leads
        // to Result and calls StaminaManager.OnEndGame. EndOfGame with any error leads to
        // CharaSelect for VSCPU and to Room otherwise.
        switch (EnterType)
        {
            case EnterLobiTypes.WaitingRomm:
            default:
                state = LobiViewStates.CharaSelect;
                break;                
            case EnterLobiTypes.EndOfGame:
                switch (ResultParam.ErrorState)
                {
                    case GameErrorState.None:
                        state = LobiViewStates.Result;
                        StaminaManager.OnEndGame();
                        break;

                    default:
                        state = ResultParam.VsType == VsTypes.VSCPU ? LobiViewStates.CharaSelect : LobiViewStates.Room;
                        break;
                }

                break;
        }

        // The session is ended on every EndOfGame entry, whether or not there was an error.
        if (EnterType == EnterLobiTypes.EndOfGame)
        {
            ApplicationLogic.Instance.EndGameSession();
        }

        // bgm
        if (state != LobiViewStates.Result)
        {
            // States other than Result play track "1"; Result plays "3" on a win and "4"
            // otherwise, with true as the second argument.
            Sound.BGM("1", false);
        }
        else
        {
            string resultBgm = ResultParam.IsWin ? "3" : "4";
            Sound.BGM(resultBgm, true);
        }

        StaminaManager.StartTimer();
        Singleton<ShieldManager>.Instance.DisplayClearShield();
        // The shield stays up until the view has faded in to the chosen state.
        LobiView.FadeInView(() =>
        {
            Singleton<ShieldManager>.Instance.HideClearShield();
            IsFading = false;

            // The error popup appears only after the fade, and it reports NetworkDisconnected
            // whatever the error state was.
            if (EnterType == EnterLobiTypes.EndOfGame && ResultParam.ErrorState != GameErrorState.None)
            {
                DisplayEndGameError(ErrorCode.NetworkDisconnected);
            }


        }, state);
    }

    private void DisplayEndGameError(ErrorCode code)
    {
        // Once the popup has been added, the callback fetches the active window to set its close
        // handler.
        Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(() =>
        {
            var win = Singleton<SceneManager>.Instance.GetActiveScene<ErrorPoupWindow>();
            win.OnClosedFunc = () =>
            {
            };

        }, code, false);
    }


    protected override void Preformat()
    {
        base.Preformat();

        // Undoes the invitation, stamina timer and music setup done in InitAsync and StartScene.
        InvitationManager.IsEnabled = false;
        StaminaManager.StopTimer();

        Sound.BGMStop();
        Singleton<SoundManager>.Instance.Format();
      }

    private void DisplayConfirmQuit()
    {

        string TITLE = Localization.Get("quit_app_confirm_title");
        string MESSAGE = Localization.Get("quit_app_confirm_text");
        string YES_BUTTON = Localization.Get("quit_app_confirm_button_yes");
        string NO_BUTTON = Localization.Get("quit_app_confirm_button_no");


        // Shows a native Android alert with the localized title, text and button labels.
        EtceteraAndroid.showAlert(TITLE, MESSAGE, YES_BUTTON, NO_BUTTON);
    }

    /// <summary>
    /// Checks Escape once per frame, after Update.
    /// </summary>
    private void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            var wm = Singleton<SceneManager>.Instance;

            WindowSceneRoot win = null;

            // Only the first active window in this chain is chosen, so if several are open, the
            // one checked earliest receives OnPrev.
            if (wm.IsActive<ExchangeHeartConfirmWindow>())
            {
                win = wm.GetActiveScene<ExchangeHeartConfirmWindow>();
            }
            else if (wm.IsActive<BuyCoinConfirmWindow>())
            {
                win = wm.GetActiveScene<BuyCoinConfirmWindow>();
            }
            else if (wm.IsActive<ExchangeHeartWindow>()) // Win
            {
                win = wm.GetActiveScene<ExchangeHeartWindow>();
            }
            else if (wm.IsActive<BuyCoinTempWindow>()) // Win
            {
                win = wm.GetActiveScene<BuyCoinTempWindow>();
            }
            else if (wm.IsActive<BuyCoinWindow>()) // Win
            {
                win = wm.GetActiveScene<BuyCoinWindow>();
            }
            else if (wm.IsActive<ProfileWindow>()) // Win
            {
                win = wm.GetActiveScene<ProfileWindow>();
            }
            else if (wm.IsActive<SettingWindow>()) // Win
            {
                win = wm.GetActiveScene<SettingWindow>();
            }
            else if (wm.IsActive<CoinInSufficientWindow>()) // Win
            {
                win = wm.GetActiveScene<CoinInSufficientWindow>();
            }
            else if (wm.IsActive<CoinInSufficientTempWindow>()) // Win
            {
                win = wm.GetActiveScene<CoinInSufficientTempWindow>();
            }
            else if (wm.IsActive<HeartInSufficientWindow>()) // Win
            {
                win = wm.GetActiveScene<HeartInSufficientWindow>();
            }
            else if (wm.IsActive<HelpWindow1>()) // Win
            {
                win = wm.GetActiveScene<HelpWindow1>();
            }
            else if (wm.IsActive<HelpWindow2>()) // Win
            {
                win = wm.GetActiveScene<HelpWindow2>();
            }
            else if (wm.IsActive<SupportPoupWindow>()) // Win
            {
                win = wm.GetActiveScene<SupportPoupWindow>();
            }

            if (win != null)
            {
                // DontRequireReceiver lets a window without an OnPrev method ignore the message
                // without an error.
                win.SendMessage("OnPrev", SendMessageOptions.DontRequireReceiver);
            }
            else if (MenuView.IsFoldOut)
            {
                MenuView.OnPrev();
            }
            else if (LobiView.IsShouldBack)
            {
                LobiView.OnPrev();
            }
            else
            {
                DisplayConfirmQuit();
            }
        }
    }

    private void DebugLog(string format, params object[] args)
    {
        if (DebugEnable)
        {
            Debug.Log(string.Format("[LobiScene]" + format, args));
        }
    }
}
