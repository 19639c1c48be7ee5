/*
 * Support popup that shows a localized explanation. On submit it opens an email composer whose
 * body is the text template filled with the logger's device and user header, and it attaches the
 * combined log file when one was written. SupportDataText holds the localization keys, and a
 * caller may pass another key as the scene parameter.
 */
using Beltelio;
using UnityEngine;

public class SupportDataText {
    public const string NORMAL = "support_explain_text";
    public const string DATA_ERROR = "error_data_resolve_failed_explain_text";
}

/// <summary>
/// サポート用ポップアップウィンドウ
/// </summary>
public class SupportPoupWindow : WindowSceneRoot {
    public TextAsset TextFormat;

    private bool _isReady;

    public UILocalize UILocalize;

    /// <summary>
    /// シーン初期化のハンドラ
    /// </summary>
    /// <param name="sceneParam">遷移を呼んだ時に渡した引数</param>
    public override void InitWithParam(object sceneParam) {
        base.InitWithParam(sceneParam);

        // A null or empty parameter falls back to the NORMAL key, and a non-string parameter
        // throws on the cast. OnLocalize is sent so the label picks up the new key right away.
        var text = (string)sceneParam;
        if (!string.IsNullOrEmpty(text)) {
            UILocalize.key = text;
        }
        else {
            UILocalize.key = SupportDataText.NORMAL;
        }
        UILocalize.SendMessage("OnLocalize");
    }

    /// <summary>
    /// アニメーション終了時に
    /// </summary>
    protected override void OnPopupCompleted() {
        base.OnPopupCompleted();

        this._isReady = true;
    }

    /// <summary>
    /// 戻るボタン
    /// </summary>
    public void OnPrev() {
        if (_isReady) {
            Close();
        }
    }

    /// <summary>
    /// 送信ボタン
    /// </summary>
    public void OnSubmit() {
        string emailAddr = "support@mail.example";
        string emailSubj = "お問合せ";

        string body = AppLogger.ReadBody;
        string emailPath = AppLogger.ReadLast;

        // The template's {0} receives the header text, so any other braces in the template must be
        // escaped or Format throws.
        string emailBody = string.Format(TextFormat.text, body);
        
		Debug.Log(string.Format("\nEmailTo: {0}, \nSubject: {1}, \nText: \n{2}, \nPath: {3}", 
		                        emailAddr, emailSubj, emailBody, emailPath));

		if (!string.IsNullOrEmpty(emailPath)) {
			EtceteraAndroid.showEmailComposer(emailAddr, emailSubj, emailBody, false, emailPath);
		}
		else {
			EtceteraAndroid.showEmailComposer(emailAddr, emailSubj, emailBody, false);
		}

        Close();
    }

    public override void Close() {
        this._isReady = false;
        base.Close();
    }
}
