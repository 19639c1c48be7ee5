/*
 * Popup for entering a nickname. StartScene hooks Validate into the input so characters are
 * filtered as they are typed. OnOK checks the length, stores the name in the user data and closes;
 * when the name is invalid it sends OnSelectEvent back to the input instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Beltelio;

public class NickNameSettingWindow : WindowSceneRoot
{
	public delegate void OnSettingSuccessCallback();
	public OnSettingSuccessCallback OnSettingSuccess;

    public UISprite	WindowTitle;		// ウィンドウタイトル
    public UIInput UserName;            // ユーザー名設定用textfelid

    #region 初期化
    public override void StartScene() {
        base.StartScene();
        UserName.onValidate = Validate;
    }

    protected override void OnPopupCompleted() {
        base.OnPopupCompleted();
    }

    #region ユーザーの入力

    public void OnOK() {
        if (!IsNickNameValid(UserName.value))
        {
            UserName.SendMessage("OnSelectEvent");
            return;
        }

        UserData data = Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
        data.SetNickName(UserName.value);

        Close();
    }

    public override void Close() {
        base.Close();
    }

    /// <summary>
    /// キー入力で送信したとき
    /// </summary>
    public void OnSubmit() {

    }

    /// <summary>
    /// インプット内容が変化したとき
    /// </summary>
    public void OnChange() {
        
    }

    /// <summary>
    /// Length is counted after trimming: "  ab " passes with 2 characters, while "a" and anything
    /// of 11 or more characters fail. The untrimmed input value is what OnOK saves.
    /// </summary>
    bool IsNickNameValid(string nickName)
    {
        if (string.IsNullOrEmpty(nickName))
        {
            return false;
        }
        
        var nick = nickName.Trim();
        return !string.IsNullOrEmpty(nick) && nick.Length >= 2 && nick.Length <= 10;
    }

    #endregion
    #endregion

	public static bool IsASCII( string value )
	{
		return System.Text.Encoding.UTF8.GetByteCount( value ) == value.Length;
	}
	
	// ユーザーが入力できる文字を制限
	List<char> ValidSymbols = new List<char>() // 書いてるものだけが入れられる
	{
		'!','~','@','#','$','%','^',
			'&','*','(',')',
			'-','_','+','=',
			'?','<','>','|','{','}','[',']'
	};
	
	/// <summary>
	/// Returning char 0 rejects the character. Listed symbols, digits and A-Z pass unchanged, and
	/// a-z is shifted to upper case, so typing "ab1" yields "AB1".
	/// </summary>
	protected char Validate(string text, int pos, char ch)
	{
		if (ValidSymbols.Contains(ch)) return ch;
		if (ch >= 'A' && ch <= 'Z') return ch;
		if (ch >= 'a' && ch <= 'z') return (char)(ch + ('A' - 'a'));
		if (ch >= '0' && ch <= '9') return ch;
		return (char)0;
	}
}
