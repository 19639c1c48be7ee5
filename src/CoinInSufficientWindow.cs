/*
 * Popup for too few coins that leads to the coin shop. It turns on the shared shield mask while
 * open, OK closes it and queues BuyCoinWindow, and back closes it without the shop once it has
 * finished opening.
 */
using UnityEngine;
using Beltelio;

[AddComponentMenu("Wrapper/Window/CoinInSufficientWindow")]
public class CoinInSufficientWindow : WindowSceneRoot {
	
	public UISprite WindowTitle;
	private bool _isReady = false;

    public override void StartScene()
    {
        base.StartScene();
        Singleton<ShieldManager>.Instance.windowShield.EnableMask = true;
    }

    protected override void OnPopupCompleted()
    {
        base.OnPopupCompleted();
        _isReady = true;
    }

    public void OnOK()
    {
        // Assigned before base.Close; the callback adds BuyCoinWindow as a new scene.
        OnClosedFunc = () => {
            Singleton<SceneManager>.Instance.AddScene<BuyCoinWindow>();
        };
        base.Close();
        _isReady = false;
        Singleton<ShieldManager>.Instance.windowShield.EnableMask = false;
    }

    public void OnPrev()
    {
        if (_isReady)
        {
            this.Close();
        }
    }

    public override void Close()
    {
        base.Close();
        _isReady = false;
        Singleton<ShieldManager>.Instance.windowShield.EnableMask = false;
    }
}
