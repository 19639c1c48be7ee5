/*
 * Settings popup that binds BGM and SE sliders to the sound manager. Init loads the current
 * volumes and then registers handlers that write each slider's value back, so moving a slider
 * takes effect immediately. OnPrev closes only after the opening animation has finished.
 */
using UnityEngine;
using Beltelio;

public class SettingWindow : WindowSceneRoot {
    public UISprite SettingTitle;           // 設定
    public UISlider BGMSlider;              // BGM調整
    public UISlider SESlider;               // SE調整

    private SoundManager _soundMgr;

    private bool _isReady;

    public bool DebugEnable = true;

    #region 初期化
    public override void Init() {
        base.Init();

        _soundMgr = SingleInstance<SoundManager>.Instance;

        // The values are set before the handlers are added, so these assignments are not written
        // back to the manager.
        BGMSlider.value = _soundMgr.BGMVolume;
        SESlider.value = _soundMgr.SEVolume;

        SESlider.onChange.Add(new EventDelegate(delegate () {
            _soundMgr.SEVolume = SESlider.value;
        }));

        BGMSlider.onChange.Add(new EventDelegate(delegate () {
            _soundMgr.BGMVolume = BGMSlider.value;
        }));
    }
    #endregion

    #region ユーザーの入力
    protected override void OnPopupCompleted() {
        base.OnPopupCompleted();
        this._isReady = true;
    }

    public void OnPrev() {
        if(_isReady) {
            Close();
        }
    }

    public override void Close() {
        this._isReady = false;
        base.Close();
    }
    #endregion
}
