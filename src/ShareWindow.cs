/*
 * Share popup whose overrides only forward to the base window; OnOK and Close both just close it.
 */
using UnityEngine;
using Beltelio;

public class ShareWindow : WindowSceneRoot {
    public UISprite WindowTitle;            // ウィンドウタイトル

    #region 初期化
    public override void StartScene() {
        base.StartScene();
    }

    protected override void OnPopupCompleted() {
        base.OnPopupCompleted();
    }
    #endregion

    #region ユーザーの入力

    public void OnOK() {
        base.Close();
    }

    public override void Close() {
        base.Close();
    }
    #endregion
}
