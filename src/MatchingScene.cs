/*
 * Scene wrapper for the pre-match presentation. InitWithParam keeps the MatchingParams and the
 * MatchingAnim, and InitAsync reports the scene ready only after the animation setup has called
 * back. StartScene plays a sound and fades in; after the fade, the parameters are copied into
 * SessionParams, networking starts and the game scene is loaded. FadeOut forwards to the
 * animation's fade-out.
 */
using System;
using UnityEngine;
using Beltelio;

public class MatchingScene : SceneRoot {
    /// <summary>
    /// アニメーター
    /// </summary>
    private MatchingAnim _anim;

    /// <summary>
    /// 遷移元が渡してくれた遷移用の引数
    /// </summary>
    private MatchingParams _info;

#region イベントハンドリング
    /// <summary>
    /// シーンの初期化
    /// </summary>
    /// <param name="sceneParam">Scene param.</param>
    public override void InitWithParam(object sceneParam) {
        base.InitWithParam(sceneParam);

        _anim = GetComponent<MatchingAnim>();
        // A scene parameter of any other type throws here.
        _info = (MatchingParams)sceneParam;
    }

    /// <summary>
    /// 初期化終了時のハンドラ
    /// </summary>
    /// <param name="onComplete">On complete.</param>
    public override void InitAsync(Action onComplete) {
        _anim.Init(_info, () => {
            base.InitAsync(onComplete);
        });
    }
    
    /// <summary>
    /// シーンが始まったときのハンドラ
    /// </summary>
    public override void StartScene() {
        base.StartScene();
        Sound.SE("10");
        _anim.FadeIn(() => {
			LoadGameScene();
        });
    }

	private void LoadGameScene()
	{
		// Networking is started before the scene change, so the game scene opens with it already
		// running.
		NetworkManager.Instance.Start();

		SessionParams param = new SessionParams();
		param.VsType = ToVsType(_info.GameType);
		param.GameType = _info.GameType;
		param.SelfChara = _info.SelfChara;
		param.RivalChara = _info.RivalChara;
		param.SelfInfo = _info.SelfInfo;
		param.RivalInfo = _info.RivalInfo;
		param.SelfNickName = _info.SelfNickName;
		param.RivalNickName = _info.RivalNickName;
		param.IsMaster = _info.IsMaster;
		param.IsAI = _info.IsAI;
		param.AILevel = _info.AILevel;
		param.Seed = _info.Seed; 

		SceneManager.Instance.ChangeScene<GameScene> (param);
	}

	/// <summary>
	/// Single maps to TrainingMode, QuickMatch and VsAi map to VsWord, and every other game type
	/// falls through to VsFriend.
	/// </summary>
	private static VsTypes ToVsType(NewGameTypes newGameType)
	{
		if(newGameType == NewGameTypes.Single)
		{
			return VsTypes.TrainingMode;
		}
		else if(newGameType == NewGameTypes.QuickMatch || newGameType == NewGameTypes.VsAi)
		{
			return VsTypes.VsWord;
		}
		else
		{
			return VsTypes.VsFriend;
		}
	}

    /// <summary>
    /// シーンを遷移する前に呼ばれるハンドラ
    /// </summary>
    /// <param name="onStartUpComplete">On start up complete.</param>
    public void FadeOut(Action onStartUpComplete) {
        _anim.FadeOut(() => {
            if(onStartUpComplete != null) {
                onStartUpComplete();
            }
        });
    }
#endregion
}
