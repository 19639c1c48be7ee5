/*
 * Coin shop popup. On start it turns on the shared window shield mask and binds each child
 * PurchaseItem to the purchase master data product at the same index, with BuyItemFunc as the buy
 * callback.
 */
using UnityEngine;
using Beltelio;

[AddComponentMenu("Wrapper/Window/BuyCoinWindow")]
public class BuyCoinWindow : WindowSceneRoot {

	public UISprite WindowTitle;
	private bool _isReady = false;
	public bool DebugEnable = true;

	public override void StartScene ()
	{
		base.StartScene ();
		Singleton<ShieldManager>.Instance.windowShield.EnableMask = true;
		PurchaseItem[] itemList = GetComponentsInChildren<PurchaseItem>();
		// With more slots than products, no slot is filled; with fewer slots, the extra products
		// are not shown.
		if(itemList.Length > Singleton<PurchaseMasterData>.Instance.DataList.Count)
		{
			DebugLog("Invalid PurchaseMaterData DataList");
			return;
		}
		for(int i = 0; i < itemList.Length; ++i)
		{
			ProductItem item = Singleton<PurchaseMasterData>.Instance.DataList[i];
			
			itemList[i].SetInfo(item, BuyItemFunc);
		}
	}
	
	void BuyItemFunc(ProductItem item)
	{
		_isReady = false;
		// Back is blocked while a purchase is pending and allowed again only when ShopManager
		// calls this completion callback.
		Singleton<ShopManager>.Instance.PurchaseItem(item, () => {
			_isReady = true;
		});
	}

    /* UI Callback */
    public void OnPurchaseTerm()
    {
        // Opens the terms page in the external browser.
        Application.OpenURL("http://www.app.example/terms.html");
    }

	protected override void OnPopupCompleted ()
	{
		base.OnPopupCompleted ();
		_isReady = true;
	}

	public void OnPrev()
	{
		if (_isReady)
		{
			this.Close();
		}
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
		// The mask is turned off after closing so the shield set in StartScene does not outlive
		// the window.
		Singleton<ShieldManager>.Instance.windowShield.EnableMask = false;
	}

	void DebugLog(string format, params object [] args)
	{
		// The tag is prepended before string.Format, so braces in format act as placeholders.
		if(DebugEnable)
			Debug.Log(string.Format("[BuyCoinWindow]" + format, args));
	}
}
