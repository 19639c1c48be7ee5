/*
 * Runs the in-app coin store. Load checks reachability, loads purchase master data and initializes
 * PurchaseManager with that product list; it then either finishes, or first credits and consumes
 * purchases the store still reports as owned. The outcome is kept in _isInitFinished and
 * _isInitSuccess and reported through the OnInitFinished callback with a ShopErrorCode, which
 * ErrorFromPurchaseCode maps from PurchaseErrorCode. PurchaseItem runs as a coroutine in a fixed
 * order: buy, add paid coins, save to the cloud, then consume, so a purchase is consumed only
 * after its coins were saved. Once it turns the window shield mask off and shows the loading
 * window, each later exit restores both before calling onComplete or HandlerError.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using Beltelio;
using UnityEngine;


public class ShopManager : Singleton<ShopManager>
{
	public bool DebugEnable = true;

	/// <summary>
	/// Signature of the Load result callback; code defaults to NONE and names the failing stage
	/// when success is false.
	/// </summary>
	public delegate void OnInitFinished(bool success, ShopErrorCode code = ShopErrorCode.NONE);
	private OnInitFinished _initFinishedFunc;

	private bool _isInitFinished = false;
	private bool _isInitSuccess = false;

	public bool IsFinished {
		get { return _isInitFinished; }
	}
	public bool IsInitSuccess {
		get { return _isInitSuccess; }
	}

	/// <summary>
	/// Replaces the callback without restarting Load; pending Load steps read _initFinishedFunc
	/// only when they finish, so they call whichever callback is set at that moment.
	/// </summary>
	public void SetFinishedFunc(OnInitFinished func)
	{
		_initFinishedFunc = func;
	}

	/// <summary>
	/// Both flags are reset first, so IsFinished reads false until an outcome path below sets it;
	/// each path sets IsFinished to true before it invokes the callback.
	/// </summary>
	public void Load(OnInitFinished initFinishedFunc = null)
	{
		_initFinishedFunc = initFinishedFunc;
		_isInitFinished = false;
		_isInitSuccess = false;

		// With no reachability nothing is loaded, and the callback fires synchronously with
		// NETWORK_ERROR.
		if(!IsNetworkAvailable) {
			_isInitFinished = true;
			_isInitSuccess = false;
			if(_initFinishedFunc != null) {
				_initFinishedFunc(false, ShopErrorCode.NETWORK_ERROR);
			}
			return ;
		}

		// load master data
		PurchaseMasterData.Instance.Load((bool valid) => {
			if(!valid) {
				_isInitFinished = true;
				_isInitSuccess = false;
				if(_initFinishedFunc != null) {
					_initFinishedFunc(_isInitSuccess, ShopErrorCode.DATA_ERROR);
				}
				return ;
			}

			List<ProductItem> productIds = PurchaseMasterData.Instance.DataList;
			PurchaseManager.Instance.Init(productIds);
			// When the store reports owned purchases, the success value from InitPurchase is not
			// used; ProcessPurchasedItems then sets the flags and fires the callback itself.
			PurchaseManager.Instance.InitPurchase((bool success, Dictionary<string, ProductItem> products, List<string> purchases, string msg, PurchaseErrorCode code) => {
				if(purchases.Count > 0) {
					ProcessPurchasedItems(purchases);
				}
				else {
					_isInitFinished = true;
					_isInitSuccess = success;
					if(_initFinishedFunc != null) {
						_initFinishedFunc(success, ErrorFromPurchaseCode(code));
					}
				}

			},"YOUR_STORE_LICENSE_PUBLIC_KEY");
		});
	}

	public Coroutine ProcessPurchasedItems(List<string> productIds)
	{
		return StartCoroutine(IEProcessPurchaseItems(productIds));
	}

	/// <summary>
	/// Credits coins for every pending product first, saves once, and consumes only after that save
	/// succeeded, so a failed save leaves all of them unconsumed. Example: products with Quantity
	/// 100 and 500 add 600 paid coins before the single save.
	/// </summary>
	private IEnumerator IEProcessPurchaseItems(List<string> productIds)
	{
		UserData userData = ApplicationDataLoader.Instance.AppData.UserData;
		foreach(string productId in productIds) {
			ProductItem item = PurchaseManager.Instance.Products[productId];
			userData.AddPaidCoins(item.Quantity);
		}

		bool saving = true;
		bool sok = false;
		ApplicationDataLoader.Instance.Save((bool ok) => { saving = false; sok = ok; });

		// Polls each frame until the Save callback clears saving and stores its result in sok.
		while(saving) {
			yield return null;
		}

		if(!sok) {
			_isInitFinished = true;
			_isInitSuccess = false;
			if(_initFinishedFunc != null) {
				_initFinishedFunc(false, ShopErrorCode.SAVE_CLOUD_ERROR);
			}
			yield break;
		}

		int success = 0;
		int fail = 0;
		// Each Consume is awaited in turn while the callback tallies the results; only a full
		// count counts as success. Example: 2 of 3 consumed gives false with CONSUME_ERROR,
		// although the coins were already saved.
		foreach(var productId in productIds) {
			yield return PurchaseManager.Instance.Consume(productId, (bool ok, string msg, PurchaseErrorCode code) => { success += ok ? 1 : 0 ; fail += !ok ? 1 : 0; });
		}

		_isInitFinished = true;
		_isInitSuccess = success == productIds.Count;

		if (success == productIds.Count){
			if(_initFinishedFunc != null){
				_initFinishedFunc(true, ShopErrorCode.NONE);
			}
		}else{
			if(_initFinishedFunc != null){
				_initFinishedFunc(false, ShopErrorCode.CONSUME_ERROR);
			}
		}
	}

	public Coroutine PurchaseItem(ProductItem productItem, Action onComplete)
	{
		return StartCoroutine(IEPurchaseItem(productItem, onComplete));
	}

	private IEnumerator IEPurchaseItem(ProductItem productItem, Action onComplete)
	{
		if(!IsNetworkAvailable) {
			HandlerError(ShopErrorCode.NETWORK_ERROR, onComplete);
			yield break;
		}

		ShieldManager.Instance.windowShield.EnableMask = false;
		LoadingManager.Instance.DisplayWindowLoading();

		// start purchase
		bool pok = false;
		string pid = string.Empty;
		string pmsg = string.Empty;
		PurchaseErrorCode pcode = PurchaseErrorCode.NONE;
		// pid is the id the store returns, and it is that id, not productItem.ProductId, that gets
		// consumed below.
		yield return PurchaseManager.Instance.Purchase(productItem.ProductId, (bool ok, string id, int num, string msg, PurchaseErrorCode code) => {
			pok = ok; pid = id; pmsg = msg; pcode = code;
		});

		// purchase failed
		if(!pok) {
			ShieldManager.Instance.windowShield.EnableMask = true;
			LoadingManager.Instance.HideWindowLoading();

			// A failure whose message begins with "User canceled" ends silently through
			// onComplete; any other failure goes to HandlerError with the mapped code.
			if( !pmsg.StartsWith("User canceled") ) // not show error, if user canceled payment
				HandlerError( ErrorFromPurchaseCode(pcode), onComplete );
			else
				onComplete();
			yield break;
		}

		// whether network is available?
			if(!IsNetworkAvailable) {
			ShieldManager.Instance.windowShield.EnableMask = true;
			LoadingManager.Instance.HideWindowLoading();
			// A connection lost after payment is reported as a save failure, before any coins are
			// added.
			HandlerError(ShopErrorCode.SAVE_CLOUD_ERROR, onComplete);
			yield break;
		}

		// add resources !
		UserData userData = ApplicationDataLoader.Instance.AppData.UserData;
		// Coins are added to the in-memory user data before the cloud save; if the save fails,
		// they stay added locally while the purchase stays unconsumed.
		userData.AddPaidCoins(productItem.Quantity);

		bool saving = true;
		bool sok = false;
		ApplicationLogic.Instance.SaveDataToClound((bool success) => {
			saving = false;
			sok = success;
		});
		
		while(saving) {
			yield return null;
		}

		if(!sok) {
			ShieldManager.Instance.windowShield.EnableMask = true;
			LoadingManager.Instance.HideWindowLoading();
			HandlerError(ShopErrorCode.SAVE_CLOUD_ERROR, onComplete);
			yield break;
		}

		// comsume !
		bool cok = false;
		string cmsg = string.Empty;
		PurchaseErrorCode ccode = PurchaseErrorCode.NONE;
		// Reached only after a successful save, so a failed save never consumes the purchase.
		yield return PurchaseManager.Instance.Consume(pid, (bool ok, string msg, PurchaseErrorCode code) => { cok = ok; cmsg = msg; ccode = code; });

		if(!cok) {
			ShieldManager.Instance.windowShield.EnableMask = true;
			LoadingManager.Instance.HideWindowLoading();
			HandlerError(ShopErrorCode.CONSUME_ERROR, onComplete);
			yield break;
		}

		// added resources
		ShieldManager.Instance.windowShield.EnableMask = true;
		LoadingManager.Instance.HideWindowLoading();

		// show confirm dialog
		SceneManager.Instance.AddScene<BuyCoinConfirmWindow>();

		// update gui
		SingleInstance<TopbarView>.Instance.UpdateInfoBar();

		// onComplete runs after the confirm window and top bar update, but before the log and
		// analytics calls.
		onComplete();

		// log Coins purchased
		AppLogger.WriteShopItemEntry(productItem.ToString());
		GoogleAnalytics.SendEvent("Purchase", "Coin", string.Format("Coin_{0}", productItem.Id), 0);
	}

	/// <summary>
	/// Each of the three handled codes opens the same ErrorPoupWindow with
	/// ErrorCode.NetworkNotAvaiable and defers onComplete until that window closes; NONE,
	/// DATA_ERROR and any other code call onComplete at once.
	/// </summary>
	private void HandlerError(ShopErrorCode code, Action onComplete)
	{
		switch(code) {
			case ShopErrorCode.NETWORK_ERROR:
				// The window is looked up inside the AddScene callback, once it exists, so that
				// its OnClosedFunc can be attached.
				SceneManager.Instance.AddScene<ErrorPoupWindow>(() => {
					ErrorPoupWindow window = SceneManager.Instance.GetActiveScene<ErrorPoupWindow>();
					window.OnClosedFunc = () => { onComplete(); };
				}, ErrorCode.NetworkNotAvaiable);
				break;
			case ShopErrorCode.SAVE_CLOUD_ERROR:
				SceneManager.Instance.AddScene<ErrorPoupWindow>(() => {
					ErrorPoupWindow window = SceneManager.Instance.GetActiveScene<ErrorPoupWindow>();
					window.OnClosedFunc = () => { onComplete(); };
				}, ErrorCode.NetworkNotAvaiable);
				break;
			case ShopErrorCode.CONSUME_ERROR:
				SceneManager.Instance.AddScene<ErrorPoupWindow>(() => {
					ErrorPoupWindow window = SceneManager.Instance.GetActiveScene<ErrorPoupWindow>();
					window.OnClosedFunc = () => { onComplete(); };
				}, ErrorCode.NetworkNotAvaiable);
				break;
			default:
				onComplete();
				break;
		}
	}

	private bool IsNetworkAvailable
	{
		get {
			// Counts both carrier and local-area reachability as available.
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}

	/// <summary>
	/// Canceled purchases and unknown codes map to NONE, which HandlerError treats as no error;
	/// PURCHASE_ERROR is reported as a network error.
	/// </summary>
	private ShopErrorCode ErrorFromPurchaseCode(PurchaseErrorCode code)
	{
		switch(code) {
			case PurchaseErrorCode.NONE:
				return ShopErrorCode.NONE;
			case PurchaseErrorCode.INIT_ERROR:
				return ShopErrorCode.DATA_ERROR;
			case PurchaseErrorCode.COMSUME_ERROR:
				return ShopErrorCode.CONSUME_ERROR;
			case PurchaseErrorCode.PURCHASE_CANCELED:
				return ShopErrorCode.NONE;
			case PurchaseErrorCode.PURCHASE_ERROR:
				return ShopErrorCode.NETWORK_ERROR;
			default:
				return ShopErrorCode.NONE;
		}
	}

	/// <summary>
	/// format is appended right after the tag, so any separating space must come from format.
	/// </summary>
	private void DebugLog(string format, params object[] args)
	{
		if(DebugEnable) {
			Debug.Log(string.Format("[ShopManager]" + format, args));
		}
	}
}
