/*
 * Popup with title, message and OK button fields; every override passes through to
 * WindowSceneRoot, and OK closes it.
 */
using UnityEngine;

[AddComponentMenu("Wrapper/Window/DownLoadWindow")]
public class DownLoadWindow : WindowSceneRoot {
	
	public UISprite WindowTitle;
	public UILabel ContentText;
    public UISprite OkButton;

    public override void StartScene()
    {
        base.StartScene();
    }

    protected override void OnPopupCompleted()
    {
        base.OnPopupCompleted();
    }

    public void OnOK()
    {
        base.Close();
    }

    public override void Close()
    {
        base.Close();
    }
}
