/*
 * Connects the game to the Google in-app billing plugin (GoogleIAB calls and GoogleIABManager
 * events) and turns its events into the callbacks that callers pass in. Init must run first: it
 * builds the product table keyed by product id and subscribes the event handlers. InitPurchase
 * then starts the plugin, and the billing-supported event queries the inventory for every key in
 * that table; the query result marks products as available, records owned ids and copies store
 * prices into the items. Purchase and Consume each run as a coroutine that allows one transaction
 * at a time: it sends the request, stores the product id in _id, and waits until a success or
 * failure handler sets _isDone again. End clears the table and removes the subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseManager : Beltelio.Singleton<PurchaseManager>
{
    /// <summary>
    /// Filled by Init from the supplied list; when two items share a ProductId, the first one kept
    /// wins. The inventory query later overwrites each item's TextPrice with the store price.
    /// </summary>
    private Dictionary<string, ProductItem> _products;
    /// <summary>
    /// Ids of products the store reports in the Purchased state, rebuilt on every successful
    /// inventory query and passed to the init callback.
    /// </summary>
    private List<string> _purchases;

    public Dictionary<string, ProductItem> Products { get { return _products; } }

    public delegate void OnInitFinished(bool success, Dictionary<string, ProductItem> products,
        List<string> purchases, string msg, PurchaseErrorCode code);
    public delegate void OnPurchaseFinished(bool success, string id, int quantity, string msg, PurchaseErrorCode code);
    public delegate void OnConsumeFinished(bool success, string msg, PurchaseErrorCode code);

    private OnInitFinished _initFinishedFunc;
    private OnPurchaseFinished _purchaseFinishedFunc;
    private OnConsumeFinished _consumeFinishedFunc;

    private bool _isInitialized;        // Is Init Success
    private bool _isProductAvailable;         // Product Available ?
    /// <summary>
    /// True from InitPurchase until a billing-not-supported, inventory-success or inventory-failure
    /// event arrives; while true, further InitPurchase calls return at once.
    /// </summary>
    private bool _isIniting; 
    /// <summary>
    /// Starts true; each request sets it false and each result handler sets it true again, which
    /// ends the waiting loop in IEPurchase or IEConsume and lets the next transaction through.
    /// </summary>
    private bool _isDone;               // Is Purchase Or Consume Done
    private bool _isSuccess;            // Is Purchase or Consume Success

    /// <summary>
    /// Compared with the product id in each success event, so a result for any other product is
    /// reported as a failure.
    /// </summary>
    private string _id;                 // Request id
    private string _msg;                // log or debug msg

    public bool IsInitialized { get { return _isInitialized; } }
    public bool IsProductAvailable { get { return _isProductAvailable; } }
    public bool IsIniting { get { return _isIniting; } }
    
    /// <summary>
    /// True when products are neither loaded nor loading, so InitPurchase would not skip on those
    /// two checks; the network check still applies.
    /// </summary>
    public bool IsNeedLoadProduct { get { return !_isProductAvailable && !_isIniting; } }

    /// <summary>
    /// Only replaces the stored init callback; it starts nothing, and InitPurchase overwrites the
    /// callback with its own argument.
    /// </summary>
    public void SetInitFinishedFunc(OnInitFinished func)
    {
        _initFinishedFunc = func;
    }


    /// <summary>
    /// Resets all state and rebuilds the table; a null list leaves it empty. Since RegisterEvent
    /// uses +=, calling Init again without End subscribes every handler a second time, so each
    /// event would reach it twice.
    /// </summary>
    public void Init(List<ProductItem> productList)
    {
        _products = new Dictionary<string, ProductItem>();
        _purchases = new List<string>();

        _isInitialized = true;
        _isProductAvailable = false;
        _isIniting = false;
        _isDone = true;

        if (productList != null)
        {
            foreach (var item in productList)
            {
                if (_products.ContainsKey(item.ProductId))
                    continue;
                _products.Add(item.ProductId, item);
            }
        }

        RegisterEvent();

        Debug.Log(string.Format("{0}:InitProductList With: {1} Items.",
            "PurchaseManager", _products.Count));
    }

    public void End()
    {
        if (_products != null)
        {
            _products.Clear();
        }

        _isInitialized = false;
        _isProductAvailable = false;
        _isIniting = false;
        _isDone = true;

        RemoveEvent();

        Debug.Log(string.Format("{0}:End Clear All Purchase Data", "PurchaseManager"));
    }

    bool IsNetworkAvailable
    {
        // Only a reachability check: a device on a network without internet access still counts as
        // available.
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    IEnumerator IEPurchaseTimeOut(string productId, float timeOut)
    {
        yield return new WaitForSeconds(timeOut);
        ProcessPurchaseSuccess(productId, 1);
    }

    IEnumerator IEConsumeTimeOut(string productId, float timeOut)
    {
        yield return new WaitForSeconds(timeOut);
        var dic = new Dictionary<string, object>();
        dic.Add("productId", productId);
        ConsumePurchaseSucceededEvent(new GooglePurchase(dic));
    }

    IEnumerator IEInitTimeOut(float timeOut)
    {
        yield return new WaitForSeconds(timeOut);
        _isIniting = false;
        _isProductAvailable = true;
        _msg = string.Format("{0}:QueryInventorySuccessed", "PurchaseManager");
        if (_initFinishedFunc != null)
            _initFinishedFunc(true, _products, _purchases, _msg, PurchaseErrorCode.NONE);
    }
    
    #region Public Functions

    /// <summary>
    /// Returns silently, with no callback, when products are already loaded, loading is in
    /// progress, or there is no network. Otherwise the result arrives later through
    /// BillingNotSupportedEvent or one of the inventory events. Pending purchase and consume
    /// callbacks are dropped here.
    /// </summary>
    public void InitPurchase(OnInitFinished initFinishFunc, string public_key = null)
    {
        if (_isProductAvailable || _isIniting || !IsNetworkAvailable)
        {
            return;
        }

        _initFinishedFunc = initFinishFunc;
        _consumeFinishedFunc = null;
        _purchaseFinishedFunc = null;
        _isIniting = true;

        GoogleIAB.init(public_key);

        Debug.Log(string.Format("{0}:InitPurchase initing...", "PurchaseManager"));
    }

    /// <summary>
    /// Purchase item with productId
    /// </summary>
    /// <param name="productId">bundle>plugin>SDKforUnity>config file</param>
    /// <returns></returns>
    public Coroutine Purchase(string productId, OnPurchaseFinished purchaseFinishFunc)
    {
        // Returns the coroutine so the caller can yield on it until the transaction's result
        // handler has run.
        return StartCoroutine(IEPurchase(productId, purchaseFinishFunc));
    }

    IEnumerator IEPurchase(string productId, OnPurchaseFinished purchaseFinishFunc)
    {
        // Refused when products are not loaded, another purchase or consume is pending, or the
        // device is offline. The callback then runs at once with success false and code NONE.
        if (!_isProductAvailable || !_isDone || !IsNetworkAvailable)
        {
            _isSuccess = false;
            _msg = string.Format("{0}:IEPurchase: Transaction not complete yet.", "PurchaseManager");
            if (purchaseFinishFunc != null)
                purchaseFinishFunc(false, productId, 0, _msg, PurchaseErrorCode.NONE);
            yield break;
        }

        _purchaseFinishedFunc = purchaseFinishFunc;

        _id = productId;
        // Clearing _isDone before the request makes every other Purchase or Consume call fail its
        // guard until a result handler runs.
        _isDone = false;
        GoogleIAB.purchaseProduct(_id);

        // This loop only keeps the coroutine alive; the result itself reaches the caller through
        // the stored callback.
        while (!_isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Consume product with id
    /// </summary>
    /// <param name="id"></param>
    public Coroutine Consume(string id, OnConsumeFinished consumeFinishFunc)
    {
        return StartCoroutine(IEConsume(id, consumeFinishFunc));
    }

    IEnumerator IEConsume(string id, OnConsumeFinished consumeFinishFunc)
    {
        // Unlike a purchase, a consume does not require the products to be loaded, only that no
        // transaction is pending and the device is online.
        if (!_isDone || !IsNetworkAvailable)
        {
            _isSuccess = false;
            _msg = string.Format("{0}:IEConsume: Transaction not complete yet.", "PurchaseManager");
            if (consumeFinishFunc != null)
                consumeFinishFunc(false, _msg, PurchaseErrorCode.NONE);
            yield break;
        }

        _consumeFinishedFunc = consumeFinishFunc;

        _id = id;
        _isDone = false;
        GoogleIAB.consumeProduct(_id);

        while (!_isDone)
        {
            yield return null;
        }
    }

    #endregion

    #region IAP SDK Callback

    void ProcessPurchaseSuccess(string productId, int quantity)
    {
        // _isDone is set only after the callback has returned, so a new Purchase started from
        // inside the callback is still refused by the guard.
        if (!productId.Equals(_id))
        {
            _msg = string.Format("{0}:ProcessPurchaseSuccess:InValid Transaction{1}-{2}",
                "PurchaseManager", _id, productId);
            _isSuccess = false;
            if (_purchaseFinishedFunc != null)
                _purchaseFinishedFunc(false, productId, quantity, _msg, PurchaseErrorCode.PURCHASE_ERROR);
        }
        else
        {
            _msg = string.Format("{0}:ProcessPurchaseSuccess:ID {1} - Quantity {2}",
                "PurchaseManager", _id, quantity);
            if (_purchaseFinishedFunc != null)
                _purchaseFinishedFunc(true, productId, quantity, _msg, PurchaseErrorCode.NONE);
            _isSuccess = true;
        }
        _isDone = true;
    }

    void ProcessConsumeSuccess(string productId)
    {
        // Follows the same rules as ProcessPurchaseSuccess: a mismatched id reports COMSUME_ERROR,
        // and _isDone is set only after the callback has run.
        if (!productId.Equals(_id))
        {
            _msg = string.Format("{0}:ProcessConsumeSuccess:InValid Transaction{1}-{2}",
                "PurchaseManager", _id, productId);
            _isSuccess = false;
            if (_consumeFinishedFunc != null)
                _consumeFinishedFunc(false, _msg, PurchaseErrorCode.COMSUME_ERROR);
        }
        else
        {
            _msg = string.Format("{0}:ProcessConsumeSuccess:ID {1}", "PurchaseManager", _id);
            if (_consumeFinishedFunc != null)
                _consumeFinishedFunc(true, _msg, PurchaseErrorCode.NONE);
            _isSuccess = true;
        }
        _isDone = true;
    }

    //GoogleIAB.init(myPublicKey)후 안정적으로 구매 이벤트를 처리할 준비가 되었음을 알림.
    void BillingSupportedEvent()
    {
        // Queries every product key from Init, so Init must have built the table before the plugin
        // raises this event.
        string[] keys = new string[_products.Count];
        _products.Keys.CopyTo(keys, 0);
        GoogleIAB.queryInventory(keys);
    }

    // 결제 처리를 위한 Android 서비스를 결제 처리를 할수 없거나 기기 문제로 서비스를 처리할수 없을때 발생.
    void BillingNotSupportedEvent(string error)
    {
        // Clears _isIniting so InitPurchase can be retried later; _isProductAvailable stays false.
        _isIniting = false;
        _msg = string.Format("{0}:BillingNotSupportedEvent:{1}", "PurchaseManager", error);
        if (_initFinishedFunc != null)
            _initFinishedFunc(false, _products, _purchases, _msg, PurchaseErrorCode.INIT_ERROR);
    }

    // XXX_PUBLIC_KEY가 복사되었고 queryInventory() 말 되었으면 동작.
    void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> sku)
    {
        _isIniting = false;

        _consumeFinishedFunc = null;
        // Replaced rather than appended to, so the owned list reflects only the latest query.
        _purchases = new List<string>();

        if (purchases != null && purchases.Count > 0)
        {
            foreach (var item in purchases)
            {
                // Entries in any other purchase state are left out of the owned list.
                if (item.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
                {
                    _purchases.Add(item.productId);
                }
            }
        }

        // Products become available only if the store returns exactly one sku entry per configured
        // product. For example, 5 configured and 4 returned reports INIT_ERROR and leaves
        // _isProductAvailable false, so Purchase keeps refusing and InitPurchase may run again.
        if (sku != null && sku.Count == _products.Count)
        {
            _isProductAvailable = true;
            foreach (var item in sku)
            {
                // Each returned sku id must be a key of _products, or the indexer throws.
                _products[item.productId].TextPrice = item.price;
            }
            _msg = string.Format("{0}:QueryInventorySuccessed", "PurchaseManager");
            if (_initFinishedFunc != null)
                _initFinishedFunc(true, _products, _purchases, _msg, PurchaseErrorCode.NONE);
        }
        else
        {
            _msg = string.Format("{0}:QueryInventorySuccessed:{1}", "PurchaseManager", "Incorrect Number Products");
            if (_initFinishedFunc != null)
                _initFinishedFunc(false, _products, _purchases, _msg, PurchaseErrorCode.INIT_ERROR);
        }
    }

    void QueryInventoryFailedEvent(string error)
    {
        _isIniting = false;
        _msg = error;
        // Sets products to unavailable and clears _isIniting, so a later InitPurchase call is
        // allowed to start again.
        _isProductAvailable = false;
        _msg = string.Format("{0}:QueryInventorySuccessed:{1}", "PurchaseManager", error);
        if (_initFinishedFunc != null)
            _initFinishedFunc(false, _products, _purchases, _msg, PurchaseErrorCode.INIT_ERROR);
    }

    void PurchaseSucceededEvent(GooglePurchase purchase)
    {
        var productId = purchase.productId; // key 계란양, econmy_coins_500 ..

        var quantity = 1;  // 몇배수로 구매되었는지.
        ProcessPurchaseSuccess(productId, quantity);
    }

    void PurchaseFailedEvent(string error)
    {
        // The error carries no product, so the requested _id is reported with quantity 0.
        _isDone = true;
        _isSuccess = false;
        _msg = error;
        if (_purchaseFinishedFunc != null)
            _purchaseFinishedFunc(_isSuccess, _id, 0, _msg, PurchaseErrorCode.PURCHASE_ERROR);
    }

    void ConsumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        var productId = purchase.productId; // key 계란양, econmy_coins_50 ..

        ProcessConsumeSuccess(productId);
    }

    void ConsumePurchaseFailedEvent(string error)
    {
        // Frees the transaction slot before the callback runs, unlike the success path.
        _isDone = true;
        _isSuccess = false;
        _msg = error;
        if (_consumeFinishedFunc != null)
            _consumeFinishedFunc(_isSuccess, _msg, PurchaseErrorCode.COMSUME_ERROR);
    }

    /// <summary>
    /// Each -= removes one subscription, matching one += made in RegisterEvent.
    /// </summary>
    void RemoveEvent()
    {
        GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= PurchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailedEvent;
    }

    void RegisterEvent()
    {
        GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;
    }

    #endregion
}
