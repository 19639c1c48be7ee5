/*
 * Runs one battle from setup to result. InitWithParam stores the session parameters in static
 * state. InitAsync loads sound, master data and models, then either waits for a network time sync
 * (PrepareTimeSync, then SyncGameStart) or, in training mode, starts after two seconds. StartGame
 * fades in; ReallyStartGame stamps the start times and enables rollback, input and timers.
 * GameOver plays the end animations, and two seconds later NextScene reports through the static
 * Win or Lose. Pause, connection loss and disconnects either hand the rival to the AI or end the
 * match.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class GameScene : SceneRoot, ConnectionHandler {
  public GameObject playerModel;
  public GameObject enemyModel;
  public GameObject stageModel;
  public RollbackManager rollbackManager;
  public InputSourceManager inputSourceManager;

  /// <summary>
  /// Kept static so the static members (Seed, IsTrainingMode, Win, Lose, UseEnemyAI) can read the
  /// current session without an instance. It is set by InitWithParam.
  /// </summary>
  internal static SessionParams _sessionParams;

  public static int Seed {
    get {
      return _sessionParams.Seed;
    }
  }

  /// <summary>
  /// Moves from INIT to PREBATTLE and BATTLE, then ends at WIN, LOSE or DISCONNECTED. Format sets
  /// it back to INIT.
  /// </summary>
  public static GameState currentState { get; private set; }

  private static GameScene _instance;
  private AudioClip _bgm;
  public static bool IsTrainingMode {
    get { return _sessionParams.VsType == VsTypes.TrainingMode; }
  }
  private bool _useAI;

  #region 共通

  public CharaData playerData {
    get { return _sessionParams.SelfChara; }
  }

  public CharaData enemyData {
    get { return _sessionParams.RivalChara; }
  }

  /// <summary>
  /// Guards UseEnemyAI so the AI is attached only once.
  /// </summary>
  private bool _isEnemyAI = false;
  private float _targetStartTime = 0f;
  /// <summary>
  /// Set from an Invoke callback and consumed in FixedUpdate, so ReallyStartGame runs inside a
  /// fixed step.
  /// </summary>
  private bool _reallyStartGame = false;
  /// <summary>
  /// Holds a smoothed frame time that PrepareTimeSync uses to wait for frame rate to settle.
  /// </summary>
  private float _deltaAggregate = 0f;


  /// <summary>
  /// Set by ReallyStartGame as the game-time, real-time and frame-count reference points of the
  /// match start.
  /// </summary>
  public static float GameStartTimestamp { get; private set; }

  public static float GameStartRealTimestamp { get; private set; }

  public static int GameStartFramestamp { get; private set; }

  /// <summary>
  /// Copied from the session. On the non-master device it mirrors positions and which side's data
  /// fills the top bar.
  /// </summary>
  public static bool isMaster { get; private set; }

  #endregion

  #region キャラクターモデルのローダー
  /// <summary>
  /// Uses isMaster and the session, so it must run after InitWithParam.
  /// </summary>
  private void LoadCharacterModels() {
    // On the non-master device the two fighters trade spawn points. ResetGame applies the same
    // mirror later (x = 2 versus -2).
    if (!isMaster && !IsTrainingMode) {
      Vector3 tmpPos = Global.player.transform.position;
      Global.player.transform.position = Global.enemy.transform.position;
      Global.enemy.transform.position = tmpPos;
    }

    playerModel = CacheManager.Instance.GetInstanceObject(_sessionParams.SelfChara.Mode);
    enemyModel = CacheManager.Instance.GetInstanceObject(_sessionParams.RivalChara.Mode);

    Global.player.LoadModel(playerModel);
    Global.enemy.LoadModel(enemyModel);

    // Training sets names, avatars and the stage here, because SyncGameStart never runs in
    // training.
    if (IsTrainingMode) {
      TopbarUIController.instance.playerName.gameObject.SetActive(false);
      TopbarUIController.instance.playerPoint.gameObject.SetActive(false);
      TopbarUIController.instance.enemyName.gameObject.SetActive(false);
      TopbarUIController.instance.enemyPoint.gameObject.SetActive(false);
      TopbarUIController.instance.SetMenuButton(true);

      // 名前を適用
      TopbarUIController.instance.playerName.text = playerData.Name;
      TopbarUIController.instance.enemyName.text = enemyData.Name;

      // アバターと名前を適用
      TopbarUIController.instance.playerAvator.spriteName = "thumbnail_battle_" + (playerData.Id + 1);
      TopbarUIController.instance.enemyAvator.spriteName = "thumbnail_battle_" + (enemyData.Id + 1);

      TopbarUIController.instance.playerAvatorName.spriteName = "name_battle_" + (playerData.Id + 1);
      TopbarUIController.instance.enemyAvatorName.spriteName = "name_battle_" + (enemyData.Id + 1);

      TopbarUIController.instance.playerAvator.MakePixelPerfect();
      TopbarUIController.instance.enemyAvator.MakePixelPerfect();
      TopbarUIController.instance.playerAvatorName.MakePixelPerfect();
      TopbarUIController.instance.enemyAvatorName.MakePixelPerfect();

      // ステージのロード

      StageController.LoadStageByChara(_sessionParams.SelfChara.Mode);
    }
    else {
      // Online matches fill the top bar in SyncGameStart instead.
      TopbarUIController.instance.SetMenuButton(false);
    }
  }

  #endregion

  #region ステージのローダー
  private void LoadStage() {
  }
  #endregion

  #region 通信開始
  /// <summary>
  /// Chooses which character fills the top bar's "player" slot. The master uses its own data; the
  /// non-master uses the rival's data and names. Both devices therefore show the master on the same
  /// side and load the stage of the master's character.
  /// </summary>
  private void SyncGameStart(float targetStartTime, System.Action onComplete) {
    CharaData self;
    CharaData rival;
    if (isMaster) {
      self = playerData;
      rival = enemyData;
      TopbarUIController.instance.playerName.text = _sessionParams.SelfNickName;
      TopbarUIController.instance.enemyName.text = _sessionParams.RivalNickName;
    }
    else {
      self = enemyData;
      rival = playerData;
      TopbarUIController.instance.playerName.text = _sessionParams.RivalNickName;
      TopbarUIController.instance.enemyName.text = _sessionParams.SelfNickName;
    }

    // 背景をロード
    StageController.LoadStageByChara(self.Mode);

    // アバターと名前を適用
    TopbarUIController.instance.playerAvator.spriteName = "thumbnail_battle_" + (self.Id + 1);
    TopbarUIController.instance.enemyAvator.spriteName = "thumbnail_battle_" + (rival.Id + 1);

    TopbarUIController.instance.playerAvatorName.spriteName = "name_battle_" + (self.Id + 1);
    TopbarUIController.instance.enemyAvatorName.spriteName = "name_battle_" + (rival.Id + 1);

    TopbarUIController.instance.playerAvator.MakePixelPerfect();
    TopbarUIController.instance.enemyAvator.MakePixelPerfect();
    TopbarUIController.instance.playerAvatorName.MakePixelPerfect();
    TopbarUIController.instance.enemyAvatorName.MakePixelPerfect();

    // Converts the agreed absolute start time into a delay from the current network time. When the
    // sync failed, startTime is still 0.
    StartCoroutine(StartGame(targetStartTime - NetworkManager.time, onComplete));
  }

  /// <summary>
  /// Called by name through Invoke. It only raises a flag, and FixedUpdate does the actual start.
  /// </summary>
  private void F_ReallyStartGame() {
    _reallyStartGame = true;
  }

  private bool _isQuitGame = false;
  private bool _isPausing = false;
  /// <summary>
  /// Raised by OnApplicationPause when the app resumes after a pause outside training.
  /// </summary>
  private bool _shouldQuit = false;
  /// <summary>
  /// Handles a pending quit before a pending start, and a pending start waits until no quit is
  /// pending. A quit raised while the state is still INIT stays pending until the state changes.
  /// </summary>
  void FixedUpdate() {
    if (_shouldQuit && currentState != GameState.INIT) {
      Debug.Log("Quitting " + currentState);
      // A resume before battle counts as a network failure. During battle it counts as a forfeit
      // through QuitGame. In WIN, LOSE or DISCONNECTED the flag is just cleared.
      if (currentState == GameState.PREBATTLE) {
        Disconnected(GameErrorState.BAD_NETWORK);
      }
      else if (currentState == GameState.BATTLE) {
        QuitGame();
      }

      _shouldQuit = false;
    }

    if (_reallyStartGame && !_shouldQuit) {
      _reallyStartGame = false;
      ReallyStartGame();
    }
  }

  private void PlayBGM() {
    if (_sessionParams.VsType != VsTypes.TrainingMode) Sound.BGM("2", true);
    else Sound.BGM("148", true);
  }

  /// <summary>
  /// Waits the given delay, then shows both fighters in the Fighting pose and sets up their effect
  /// materials. It then runs the start sequence: OnGameStarted, BGM, camera reset, onComplete, UI
  /// camera off, and finally the PREBATTLE state.
  /// </summary>
  IEnumerator StartGame(float time, System.Action onComplete) {
    yield return new WaitForSeconds(time);
    Global.player.gameObject.SetActive(true);
    Global.enemy.gameObject.SetActive(true);

    Global.player.Animator.Play(AnimState.Fighting, -1, 0.0f);
    Global.enemy.Animator.Play(AnimState.Fighting, -1, 0.0f);

    Global.enemy.KiraEffect.SetupMaterial(enemyData);
    Global.player.KiraEffect.SetupMaterial(playerData);

    // In a mirror match (same character and same texture), the enemy's colour is faded so the two
    // fighters can be told apart.
    if (playerData.Id == enemyData.Id && playerData.TexId == enemyData.TexId) {
      Global.enemy.KiraEffect.FadeColor();
    }
    bool fadeoutComplete = false;

    // Online, the battle starts 2.5 seconds after the matching scene's fade-out finishes, after
    // the ready/go effect. The start goes through the flag in FixedUpdate.
    if (_sessionParams.VsType != VsTypes.TrainingMode) {
      MatchingScene matching = Beltelio.Singleton<SceneManager>.Instance.GetActiveScene<MatchingScene>();
      matching.FadeOut(() => {
        fadeoutComplete = true;
        ReadyGoEffect.Show();
        Invoke("F_ReallyStartGame", 2.5f);
      });
    }
    else {
      // Training starts the battle at once. Because that sets BATTLE, the INIT check at the end
      // never moves the state to PREBATTLE.
      fadeoutComplete = true;
      ReallyStartGame();
    }

    while (!fadeoutComplete) yield return null;

    gameObject.BroadcastMessage("OnGameStarted");

    PlayBGM();
    BashCamera.instance.Reset();

    yield return null;
    // onComplete runs one frame after the BGM and camera reset.
    onComplete();

    CameraManager.DisableUICamera();

    yield return null;
    // Only moves INIT to PREBATTLE. A state already set by ReallyStartGame or by a disconnect is
    // left alone.
    if (currentState == GameState.INIT) currentState = GameState.PREBATTLE;
  }

  /// <summary>
  /// Starts the match proper. Fixed-order updates, input and rollback stay disabled until this
  /// point.
  /// </summary>
  private void ReallyStartGame() {
    currentState = GameState.BATTLE;
    Debug.Log("GAME STARTED " + System.DateTime.Now.Second + "." + System.DateTime.Now.Millisecond);

    GameStartRealTimestamp = Time.realtimeSinceStartup; // 安定化以降
    GameStartTimestamp = Time.time;
    GameStartFramestamp = Time.frameCount;

    gameObject.BroadcastMessage("OnGameReallyStarted");

    SingleInstance<RollbackHelper>.Instance.StartTimer();
    // The round timer runs in every online match. In training it runs only when _useAI is set.
    if (_sessionParams.VsType != VsTypes.TrainingMode || _useAI) {
      TimerController.StartTimer();
    }
    FixedOrderFixedUpdate.Instance.enabled = true;
    FixedOrderFixedLateUpdate.Instance.enabled = true;
    inputSourceManager.enabled = true;
    rollbackManager.enabled = true;
    // Online against a human, rollback frame buffering starts. Online with AI, the enemy is handed
    // to the AI and input switches to AI mode instead.
    if (!_useAI && _sessionParams.VsType != VsTypes.TrainingMode) {
      rollbackManager.StartFrameStateBuffer();
    }
    else if (_useAI && _sessionParams.VsType != VsTypes.TrainingMode) {
      UseEnemyAI();
      InputSourceManager.Instance.SetModeAI();
    }

    GamePadManager.Show();
    TopbarUIController.Show();
  }
  #endregion

  #region 初期化作業
  /// <summary>
  /// Sets INIT before the base call. The cast throws if the parameter is not SessionParams.
  /// </summary>
  public override void InitWithParam(object sceneParam) {
    currentState = GameState.INIT;
    base.InitWithParam(sceneParam);
    Debug.Log("GAME PARAM " + System.DateTime.Now.Second + "." + System.DateTime.Now.Millisecond);
    _sessionParams = (SessionParams)sceneParam;

    // The RTMP session reports connection events to this scene only in online matches.
    if (_sessionParams.VsType != VsTypes.TrainingMode) {
      ApplicationLogic.Instance.RtmpSession.SetHandler(this);
    }

    isMaster = _sessionParams.IsMaster;
    _useAI = _sessionParams.IsAI;
  }

  /// <summary>
  /// Fills the fighters' data, sound sets and master data, then the models. LoadCharacterModels
  /// needs the data set here.
  /// </summary>
  public override void InitAsync(System.Action onComplete) {
    Debug.Log("GAME INIT " + System.DateTime.Now.Second + "." + System.DateTime.Now.Millisecond);

    // グローバル参照へ登録
    Global.player.data = playerData;
    Global.enemy.data = enemyData;

    Global.player.SE = Resources.Load("CharaSE/" + playerData.Mode, typeof(CharaSE)) as CharaSE;
    Global.enemy.SE = Resources.Load("CharaSE/" + enemyData.Mode, typeof(CharaSE)) as CharaSE;
    Global.player.SE.SetUp();
    Global.enemy.SE.SetUp();

    // マスター微調整
    Global.player.GetComponent<LoadMasterData>().AutoSetupCharaData(playerData.Mode, playerData.TexId + 1);
    // Textures are passed one-based, so TexId 0 is passed as 1.
    Global.enemy.GetComponent<LoadMasterData>().AutoSetupCharaData(enemyData.Mode, enemyData.TexId + 1);

    LoadStage();
    LoadCharacterModels();

    GamePadManager.Hide();
    TopbarUIController.Hide();

    // Online matches sync time with the peer before starting. Training starts after a fixed two
    // seconds.
    if (_sessionParams.VsType != VsTypes.TrainingMode) {
      StartCoroutine(PrepareTimeSync(onComplete));
    }
    else {
      StartCoroutine(StartGame(2.0f, onComplete));
    }
  }

  public override void StartScene() {
    base.StartScene();
  }
  #endregion

  #region 通信周りの初期化
  /// <summary>
  /// Waits one second, then for a stable frame rate, then for the time sync. Any outcome other than
  /// COMPLETE turns the match into an AI match.
  /// </summary>
  IEnumerator PrepareTimeSync(System.Action onComplete) {
    yield return new WaitForSeconds(1.0f);

    float startTime = 0;
    TimeSyncManager.SyncStatus syncStatus = TimeSyncManager.SyncStatus.SYNCING;

    if (!_useAI) {
      // Starts at three frame times and moves 30% toward the current frame time each frame until
      // it falls below two fixed steps. For example, with steady frames of 0.016 and a fixed step
      // of 0.02, it starts at 0.048, becomes 0.0384 on the next frame, and the loop ends because
      // 0.0384 < 0.04.
      _deltaAggregate = Time.deltaTime * 3.0f;
      while ((_deltaAggregate = Mathf.Lerp(_deltaAggregate, Time.deltaTime, 0.3f)) > 2 * Time.fixedDeltaTime) yield return null;

      // The callback records both the agreed start time and the final status. The loop below polls
      // the status until it leaves SYNCING.
      TimeSyncManager.Instance.InitTimer(isMaster, (status, time) => {
        startTime = time;
        syncStatus = status;
      });
    }
    else {
      // An AI match skips syncing and, after two seconds, is forced into the failure path.
      yield return new WaitForSeconds(2.0f);
      syncStatus = TimeSyncManager.SyncStatus.TIMEOUT;
    }

    while (syncStatus == TimeSyncManager.SyncStatus.SYNCING) yield return null;

    if (syncStatus != TimeSyncManager.SyncStatus.COMPLETE) {
      if (_sessionParams.VsType == VsTypes.TrainingMode) {
        yield return null;
        onComplete();
        Disconnected(GameErrorState.BAD_NETWORK);
        yield break;
      }
      else {
        // Makes ReallyStartGame take the AI branch. startTime stays 0 in this case.
        _useAI = true;
      }
    }

    SyncGameStart(startTime, onComplete);
  }
  #endregion

  #region フォーマット
  /// <summary>
  /// Resets the static state and global settings (time scale, UI camera, sound effects) so the next
  /// session does not inherit this one's values.
  /// </summary>
  public override void Format() {
    base.Format();
    AudioManager.InitSE();
    CameraManager.EnableUICamera();

    Time.timeScale = 1.0f;
    _instance = null;
    isMaster = false;

    currentState = GameState.INIT;
  }
  #endregion

  #region 通信用関数
  public void OnInitConnect() {
  }

  public void SetupProcess(float p) {
  }

  public void OnConnected() {
  }

  /// <summary>
  /// If the network is still reachable in an online match, the rival becomes the AI and play
  /// continues. Otherwise the match ends as BAD_NETWORK.
  /// </summary>
  public void OnConnectAbord() {
    if (_sessionParams.VsType != VsTypes.TrainingMode && Application.internetReachability != NetworkReachability.NotReachable) {
      UseEnemyAI();
    }
    else Disconnected(GameErrorState.BAD_NETWORK);
  }

  public void OnLeftRoom() {
    if (_sessionParams.VsType != VsTypes.TrainingMode && Application.internetReachability != NetworkReachability.NotReachable) {
      UseEnemyAI();
    }
    else Disconnected(GameErrorState.BAD_NETWORK);
  }

  #endregion

  #region グローバルな関数
  /// <summary>
  /// A Single game returns to the waiting room with no result. Any other game type carries a
  /// ResultParams to the lobby as EndOfGame.
  /// </summary>
  public static void Win(int point, int timeBonus, int winBonus) {
    if (_sessionParams.GameType == NewGameTypes.Single) {
      EnterLobiParams param = new EnterLobiParams();
      param.EnterType = EnterLobiTypes.WaitingRomm;
      Beltelio.Singleton<SceneManager>.Instance.ChangeScene<LobiScene>(param);
    }
    else {
      ResultParams result = new ResultParams();
      result.VsType = _sessionParams.VsType;
      result.IsWin = true;
      result.BP = point;
      result.HPBonus = timeBonus;
      result.WinBonus = winBonus;

      // ロビーに戻る
      EnterLobiParams param = new EnterLobiParams();
      param.EnterType = EnterLobiTypes.EndOfGame;
      param.Result = result;
      Beltelio.Singleton<SceneManager>.Instance.ChangeScene<LobiScene>(param);
    }
  }

  public static void Lose(int point, int timeBonus, int winBonus) {
    if (_sessionParams.GameType == NewGameTypes.Single) {
      EnterLobiParams param = new EnterLobiParams();
      param.EnterType = EnterLobiTypes.WaitingRomm;
      Beltelio.Singleton<SceneManager>.Instance.ChangeScene<LobiScene>(param);
    }
    else {
      ResultParams result = new ResultParams();
      result.VsType = _sessionParams.VsType;
      result.IsWin = false;
      result.BP = point;
      result.HPBonus = timeBonus;
      result.WinBonus = winBonus;

      // ロビーに戻る
      EnterLobiParams param = new EnterLobiParams();
      param.EnterType = EnterLobiTypes.EndOfGame;
      param.Result = result;
      Beltelio.Singleton<SceneManager>.Instance.ChangeScene<LobiScene>(param);
    }
  }
  #endregion

  #region ゲーム前にダウンロードする必要のあるもの
  /// <summary>
  /// The scenes listed here are returned as this scene's related scenes.
  /// </summary>
  private List<System.Type> _relativeScene = new List<System.Type>() {
    typeof(BaseScene)
  };
  public override List<System.Type> GetRelativeScenes() {
    return _relativeScene;
  }
  #endregion

  /// <summary>
  /// Puts both fighters back in their start state. Positions follow the same non-master mirror as
  /// LoadCharacterModels.
  /// </summary>
  public static void ResetGame() // ラウンド開始時にリセットされるデータ類
  {
    Global.player.transform.position = new Vector3(!isMaster && !IsTrainingMode ? 2 : -2, 0, 0);
    Global.enemy.transform.position = new Vector3(!isMaster && !IsTrainingMode ? -2 : 2, 0, 0);

    Global.player.PlayerPhysics.PhysicsVelocity = Vector3.zero;
    Global.enemy.PlayerPhysics.PhysicsVelocity = Vector3.zero;

    Global.player.HPController.ResetHP();
    Global.enemy.HPController.ResetHP();

    Global.player.Animator.SetBool(AnimBool.Die, false);
    Global.enemy.Animator.SetBool(AnimBool.Die, false);

    Global.player.Animator.Play(AnimState.Fighting, -1, 0f);
    Global.enemy.Animator.Play(AnimState.Fighting, -1, 0f);

    // Cancels any action in progress. DontRequireReceiver stops Unity from logging an error when
    // no component handles CancelAction.
    Global.enemy.SendMessage("CancelAction", Global.enemy, SendMessageOptions.DontRequireReceiver);
    Global.player.SendMessage("CancelAction", Global.player, SendMessageOptions.DontRequireReceiver);

    BashCamera.instance.Reset();
    InputSourceManager.Instance.gameObject.SetActive(true);

    WinEffect.Hide();
    LoseEffect.Hide();
  }

  /// <summary>
  /// The _isQuitGame guard makes a repeated call do nothing. The first call records a loss with
  /// zero points.
  /// </summary>
  public void QuitGame() {
    Debug.Log("QuitGame");
    if (_isQuitGame == true) {
      return;
    }
    _isQuitGame = true;
    Lose(0, 0, 0);
  }

  /// <summary>
  /// After a pause, a resume outside training raises _shouldQuit. Once raised, later pause events
  /// are ignored until FixedUpdate clears it.
  /// </summary>
  void OnApplicationPause(bool isPaused) {
    AppLogger.Info(string.Format("Application is {0}", isPaused ? "paused" : "resumed"), "GameScene");

    Debug.Log(string.Format("Application is {0} at {1}", isPaused ? "paused" : "resumed", currentState));

    if (_shouldQuit) return;
    if (!isPaused && _isPausing && !IsTrainingMode) {
      _shouldQuit = true;
    }
    _isPausing = isPaused;
  }

  /// <summary>
  /// Ends the match as a loss with zero points and carries the error state to the lobby. It ignores
  /// the Single game type that Win and Lose check.
  /// </summary>
  public void Disconnected(GameErrorState errorState) {
    Debug.Log("Disconnect " + errorState);
    currentState = GameState.DISCONNECTED;

    // リザルト
    ResultParams result = new ResultParams();
    result.VsType = _sessionParams.VsType;
    result.IsWin = false;
    result.BP = 0;
    result.HPBonus = 0;
    result.WinBonus = 0;
    result.ErrorState = errorState;

    // ロビーに戻る
    EnterLobiParams param = new EnterLobiParams();
    param.EnterType = EnterLobiTypes.EndOfGame;
    param.Result = result;
    Beltelio.Singleton<SceneManager>.Instance.ChangeScene<LobiScene>(param);
  }

  /// <summary>
  /// Freezes rollback and plays the end animations. A fighter that is already dead does not get the
  /// lose animation.
  /// </summary>
  public void GameOver(bool isWin) {
    currentState = isWin ? GameState.WIN : GameState.LOSE;

    GamePadManager.Hide();

    if (isWin) {
      WinEffect.Show();
      Global.player.Animator.SetBool(AnimBool.Win, true);
      if (!Global.enemy.IsDie) Global.enemy.Animator.SetBool(AnimBool.Lose, true);
    }
    else {
      LoseEffect.Show();
      Global.enemy.Animator.SetBool(AnimBool.Win, true);
      if (!Global.player.IsDie) Global.player.Animator.SetBool(AnimBool.Lose, true);
    }

    RollbackManager.Instance.enabled = false;

    Debug.Log("GAME OVER");
    // The 2 second delay lets the effects play before NextScene leaves the scene.
    Invoke("NextScene", 2.0f);
  }

  /// <summary>
  /// Reports only from WIN or LOSE. The state set by GameOver decides which.
  /// </summary>
  private void NextScene() {
    Sound.BGMStop();
    if (currentState == GameState.WIN) {
      // The HP bonus is the truncated HP times 10, or 2000 at exactly 100 HP. For example, 73.6 HP
      // gives 730.
      int time = (int)Global.player.HPController.HP;

      if (time == 100) {
        time = 2000;
      }
      else {
        time = 10 * time;
      }
      Win(Global.player.BashPointController.Point, time, 2000);
    }
    else if (currentState == GameState.LOSE) {
      Lose(Global.player.BashPointController.Point, 0, 0);
    }
  }

  /// <summary>
  /// Uses _instance, so it needs Awake to have run. It does nothing in training or when the AI is
  /// already on. It adds AutoPlayer at the session's AI level, or re-enables an existing one.
  /// </summary>
  public static void UseEnemyAI() {
    if (_instance._isEnemyAI || _sessionParams.VsType == VsTypes.TrainingMode) return;
    AppLogger.Info(string.Format("[{0}] Switch to AI.", _sessionParams.VsType), "GameScene");

    _instance._isEnemyAI = true;
    if (Global.enemy.gameObject.GetComponent<AutoPlayer>() == null) {
      Global.enemy.gameObject.AddComponent<AutoPlayer>().Level = _sessionParams.AILevel;
    }
    else {
      Global.enemy.gameObject.GetComponent<AutoPlayer>().enabled = true;
    }

    Global.enemy.Input.ChangeInputType(InputSourceManager.InputType.AI);
  }

  /// <summary>
  /// Disables AutoPlayer but leaves the enemy's input type as it is.
  /// </summary>
  public static void StopEnemyAI() {
    _instance._isEnemyAI = false;
    if (Global.enemy.gameObject.GetComponent<AutoPlayer>() != null) {
      Global.enemy.gameObject.GetComponent<AutoPlayer>().enabled = false;
    }
  }

  public override void Awake() {
    base.Awake();
    _instance = this;
  }

}
