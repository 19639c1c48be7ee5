/*
 * Lets the player buy hearts with coins from a popup. On start, the StaminaItem children are bound
 * in order to the stamina master product list, with BuyItemFunc as each item's buy callback. A
 * purchase checks the network, then the coin balance. It either closes and opens the coin-shortage
 * window, or spends the coins, adds paid hearts, saves to the cloud and opens a confirmation. Back
 * only closes the window once the opening popup has finished.
 */
using UnityEngine;
using System;

using Beltelio;

public class HeartInSufficientWindow : WindowSceneRoot {
  public UISprite WindowTitle;
  public UILabel WaitForText;

  public bool DebugEnable = true;

  private StaminaMasterData _masterData;
  private TopbarView _topbarView;
  private UserData _userData;
  private bool _isReady = false;

  public override void StartScene() {
    base.StartScene();
    _topbarView = SingleInstance<TopbarView>.Instance;
    _userData = Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
    _masterData = Singleton<StaminaMasterData>.Instance;

    StaminaItem[] itemList = GetComponentsInChildren<StaminaItem>();
    // If there are more items than products, binding is skipped entirely and the items are left
    // without data.
    if (itemList.Length > _masterData.DataList.Count) {
      DebugLog("Invalid PurchaseMaterData DataList");
      return;
    }

    for (int i = 0; i < itemList.Length; i++) {
      ProductItem data = _masterData.DataList[i];
      itemList[i].SetInfo(data, BuyItemFunc);
    }
  }

  private void BuyItemFunc(ProductItem item) {
    if (!IsNetworkAvailable) {
      Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(sceneParam: ErrorCode.NetworkNotAvaiable);
      return;
    }

    UserData userdata = Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
    TopbarView topbar = SingleInstance<TopbarView>.Instance;

    // On a shortage, OnClosedFunc is set before Close, so the coin window opens after this one
    // closes.
    if (!userdata.EnoughCoin((int)item.Price)) {
      OnClosedFunc = () => {
        Singleton<SceneManager>.Instance.AddScene<CoinInSufficientTempWindow>();
      };
      _isReady = false;
      Close();
    }
    else {
      // The cloud save result is only logged. Coins and hearts have already changed locally
      // whatever it returns.
      userdata.SpendCoin((int)item.Price);
      userdata.AddPaidHears(item.Quantity);
      topbar.UpdateInfoBar();
      ApplicationLogic.Instance.SaveDataToClound((success) => {
        DebugLog("+ {0} Hearts & SaveToClound : {1}", item.Quantity, success);
      });
      Singleton<SceneManager>.Instance.AddScene<ExchangeHeartConfirmWindow>();
    }
  }

  private bool IsNetworkAvailable {
    get {
      return Application.internetReachability != NetworkReachability.NotReachable;
    }
  }

  protected override void OnPopupCompleted() {
    base.OnPopupCompleted();
    _isReady = true;
  }

  public void OnPrev() {
    if (_isReady)
      Close();
  }

  public void OnOK() {
    Close();
    _isReady = false;
  }

  public override void Close() {
    base.Close();
    _isReady = false;
  }

  private void Update() {
    // Refreshed every frame to show the time left until the next recovery.
    WaitForText.text = StaminaManager.Instance.WaitForNextRecoveryInMinutesText;
  }

  private void DebugLog(string format, params object[] args) {
    if (DebugEnable) {
      Debug.Log(string.Format("[ExchangeHeartWindow]" + format, args));
    }
  }
}
