/*
 * Draws an on-screen debug panel of three IMGUI buttons that drive a PurchaseManager. The buttons
 * end and re-initialize the manager, call InitPurchase with a license key and log the reply, and
 * buy one product looked up through PurchaseMasterData.
 */
using UnityEngine;
using System.Collections;

public class PurchaseHUD : MonoBehaviour
{
    public PurchaseManager purchase;
    private PurchaseMasterData kakinMaster;
    private static PurchaseManager.OnInitFinished rt;

    void OnGUI()
    {
        // Each button first advances y by height + space, so the three buttons sit at y = 110, 180
        // and 250, each 320 wide and 60 tall.
        int y = 40, x = 20;
        int height = 60;
        int width = 320, space = 10;

        y += height + space;
        if (GUI.Button(new Rect(x, y, width, height), "Init Purchase"))
        {
            // End is called on the manager before each new Init, so every press starts from an
            // ended state.
            purchase.End();
            InitPurchase();
        }
        
        y += height + space;
        if (GUI.Button(new Rect(x, y, width, height), "Init Purchase"))
        {
            FetchProduct();
        }

        y += height + space;
        if (GUI.Button(new Rect(x, y, width, height), "Purchase Item"))
        {
            StartCoroutine(IEPurchaseItem());
        }
    }

    private void InitPurchase()
    {
        // Sets kakinMaster, which IEPurchaseItem reads, so the first button must be pressed before
        // Purchase Item.
        kakinMaster = Beltelio.Singleton<PurchaseMasterData>.Instance;
        var tmpData = kakinMaster.DataList;
        var initProductList = new System.Collections.Generic.List<ProductItem>();

        foreach (var p in initProductList)
        {
            Debug.Log(string.Format("InitPurchase: init with product id {0}",
                p.ProductId));
        }
        purchase.Init(initProductList);
    }

    private void FetchProduct()
    {
        // The callback only logs the message and ignores its other arguments.
        purchase.InitPurchase((ok, dict, sku, msg, code) =>
        {
            Debug.Log(msg);
        }, "YOUR_LICENSE_PUBLIC_KEY");
    }

    /// <summary>
    /// Looks up the product in kakinMaster and asks the manager to buy it. The result callback logs
    /// the message, plus a success line when ok is true. The End log runs once the coroutine
    /// resumes from yielding Purchase's return value.
    /// </summary>
    private IEnumerator IEPurchaseItem()
    {
        Debug.Log(string.Format("IEPurchaseItem start"));

        var itemData = kakinMaster.Find("com.beltelio.bashland.itemtest1");

        Debug.Log(string.Format("IEPurchaseItem: Purchase for item id {0}",
            itemData.ProductId));
        yield return purchase.Purchase(itemData.ProductId, (ok, id, num, msg, code) =>
                                    {
                                        Debug.Log(msg);

                                        if (ok)
                                        {
                                            Debug.Log("BUY SUCCESSS");
                                        }
                                    });
        Debug.Log(string.Format("IEPurchaseItem End."));
    }
}
