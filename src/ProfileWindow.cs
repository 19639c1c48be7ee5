/*
 * Profile popup that copies coin, heart, unlocked-character, battle, win and high-score counts
 * from the user and session data into number images when the scene starts. Only the free-heart
 * count is refreshed afterwards, every frame. OnPrev is ignored until the opening animation sets
 * the ready flag, and OnOK and Close clear that flag before closing.
 */
using UnityEngine;
using Beltelio;

public class ProfileWindow : WindowSceneRoot {
    public UISprite WindowTitle;            // ウィンドウタイトル
	public NumberImage NumberOfFreeCoin;	    // 無償コインの枚数
	public NumberImage NumberOfPaidCoin;		// 有償コインの枚数
	public NumberImage NumberOfFreeHeart;	    // フリーハートの枚数 
	public NumberImage NumberOfPaidHeart;	    // 有償ハートの枚数
	public NumberImage NumberOfUnlockChara;	// 解放キャラの人数
	public NumberImage NumberOfWordBattle;	// ワードバトル挑戦数
	public NumberImage NumberOfWorldWin;		// ワード勝利数
	public NumberImage BestWordScore;		// ワードハイスコア
	public NumberImage NumberOfFriendBattle;	// フレンド挑戦数
	public NumberImage NumberOfFriendWin;	// フレンド勝利数
	public NumberImage BestFriendScore;		// フレンドハイスコア

    private bool _isReady;

    #region 初期化
    public override void InitWithParam(object sceneParam) {
        base.InitWithParam(sceneParam);
    }

    public override void StartScene() {
        base.StartScene();
        UserData data = Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
        SessionData sessionData = Singleton<ApplicationDataLoader>.Instance.AppData.SessionData;
		
		NumberOfFreeCoin.number 		= data.FreeCoins;
		NumberOfPaidCoin.number 		= data.PaidCoins;
		NumberOfFreeHeart.number 	= data.FreeHearts;
		NumberOfPaidHeart.number 	= data.PaidHearts;
		NumberOfUnlockChara.number   = data.UnlockCharas();
		NumberOfWordBattle.number    = sessionData.WordBattles;
		NumberOfWorldWin.number      = sessionData.WorldWins;
		BestWordScore.number         = sessionData.WHighScore;
		NumberOfFriendBattle.number  = sessionData.FriendBattles;
		NumberOfFriendWin.number    = sessionData.FriendWins;
		BestFriendScore.number      = sessionData.FHighScore;
    }
    #endregion

	/// <summary>
	/// Re-reading free hearts each frame keeps that one figure current while the window is open;
	/// the other figures stay as StartScene set them.
	/// </summary>
	void Update() {
		NumberOfFreeHeart.number = Singleton<ApplicationDataLoader>.Instance.AppData.UserData.FreeHearts;
	}

    #region ユーザーの入力
    protected override void OnPopupCompleted() {
        base.OnPopupCompleted();
        _isReady = true;
    }

    /// <summary>
    /// Ignored until OnPopupCompleted has run, so a back press during the opening animation does
    /// nothing.
    /// </summary>
    public void OnPrev() {
        if (_isReady) {
            Close();
        }
    }

    public void OnOK() {
        _isReady = false;
        base.Close();
    }

    public override void Close() {
        _isReady = false;
        base.Close();
    } 
    #endregion
}
