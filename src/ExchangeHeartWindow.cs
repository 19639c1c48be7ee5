/*
 * Popup that trades coins for hearts. StartScene turns on the shared shield mask and binds each
 * child StaminaItem to the stamina master data product at the same index. BuyItemFunc checks the
 * network, then the coin balance. It either sends the player to the insufficient-coin popup, or
 * spends coins, adds hearts, refreshes the top bar, saves to the cloud and opens the confirmation
 * popup.
 */
using UnityEngine;
using Beltelio;

[AddComponentMenu("Wrapper/Window/ExchangeHeartWindow")]
public class ExchangeHeartWindow : WindowSceneRoot {

	public UISprite WindowTitle;
	private StaminaMasterData _masterData;
	private bool _isReady = false;
	public bool DebugEnable = true;

	public override void StartScene ()
	{
		base.StartScene ();
        Singleton<ShieldManager>.Instance.windowShield.EnableMask = true;
        _masterData = Singleton<StaminaMasterData>.Instance;
		StaminaItem[] itemList = GetComponentsInChildren<StaminaItem>();
		// With more slots than products, no slot is filled.
		if(itemList.Length > _masterData.DataList.Count)
		{
			DebugLog("Invalid PurchaseMaterData DataList");
			return;
		}
		for(int i = 0; i < itemList.Length; ++i)
		{
			ProductItem item = _masterData.DataList[i];
			
			itemList[i].SetInfo(item, BuyItemFunc);
		}
	}
	
	void BuyItemFunc(ProductItem item)
	{
		// When offline it shows the network error popup and leaves this window open, spending
		// nothing.
		if (!IsNetworkAvailable)
		{
            Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(null, ErrorCode.NetworkNotAvaiable);
			return;
		}

        UserData userData = Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
        TopbarView topbarView = SingleInstance<TopbarView>.Instance;
        // Price is cast to int for both the check and the spend, so any fraction is dropped in
        // both.
        if (!userData.EnoughCoin((int)item.Price))
        {
            // With too few coins, this window closes and OnClosedFunc opens
            // CoinInSufficientTempWindow.
            OnClosedFunc = () => {
                Singleton<SceneManager>.Instance.AddScene<CoinInSufficientTempWindow>();
            };
            Close();
            return;
        }
        // Coins and hearts change locally before the cloud save; the save callback only logs, so
        // the local change stands whatever the save result.
        userData.SpendCoin((int)item.Price);
        userData.AddPaidHears(item.Quantity);
        topbarView.UpdateInfoBar();
        ApplicationLogic.Instance.SaveDataToClound(success => DebugLog("+ {0} Hearts & SaveToClound : {1}", item.Quantity, success));
        Singleton<SceneManager>.Instance.AddScene<ExchangeHeartConfirmWindow>();
        AppLogger.WriteShopItemEntry(item.ToString());
        GoogleAnalytics.SendEvent("Exchange", "Heart", string.Format("Heart_{0}", item.Id), 0);
	}

    bool IsNetworkAvailable
    {
        get
        {
            // Reachability reports only whether a network route exists, not whether a server
            // answers.
            return (Application.internetReachability != NetworkReachability.NotReachable);
        }
    }

	public void OnPrev()
	{
		if (_isReady)
		{
			this.Close();
		}
	}

	protected override void OnPopupCompleted ()
	{
		base.OnPopupCompleted ();
		_isReady = true;
	}

	public void OnOK()
	{
		_isReady = false;
		base.Close();
        Singleton<ShieldManager>.Instance.windowShield.EnableMask = false;
	}

	public override void Close ()
	{
		_isReady = false;
		base.Close();
        Singleton<ShieldManager>.Instance.windowShield.EnableMask = false;
	}

	void DebugLog(string format, params object [] args)
	{
		if(DebugEnable)
			Debug.Log(string.Format("[ExchangeHeartWindow]" + format, args));
	}
}
