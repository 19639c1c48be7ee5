/*
 * Reads the product catalogue from a JSON TextAsset into a list of ProductItem, sorted by Id,
 * which has the type PurchaseManager.Init accepts. Load must run before either Find overload. Each
 * Find returns the first entry instead of null when nothing matches.
 */
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine;

public class PurchaseMasterData : Beltelio.Singleton<PurchaseMasterData>
{
    public TextAsset PurchaseText;

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public List<ProductItem> DataList;

    public void Load(Action<bool> callback = null)
    {
        // The root must be a JSON array of objects. Every field is cast to string before
        // conversion, so numeric values must be quoted strings in the file.
        JsonData dataArr = JsonMapper.ToObject(PurchaseText.text);
        this.DataList = new List<ProductItem>();
        for (int i = 0; i < dataArr.Count; i++)
        {
            JsonData item = dataArr[i];
            // Convert.ToInt32 throws FormatException on text that is not an integer, which stops
            // the load partway through.
            int id = System.Convert.ToInt32(((string)item["ID"]).Trim());
            string name = System.Convert.ToString(((string)item["Name"]).Trim());
            string productId = System.Convert.ToString(((string)item["ProductId"]).Trim());
            string formatedPrice = System.Convert.ToString(((string)item["FormatedPrice"]).Trim());
            string textPrice = System.Convert.ToString(((string)item["TextPrice"]).Trim());
            // Convert.ToSingle(string) uses the current culture's decimal separator.
            float price = System.Convert.ToSingle(((string)item["Price"]).Trim());
            int quantity = System.Convert.ToInt32(((string)item["Quantity"]).Trim());
            string image = System.Convert.ToString(((string)item["Image"]).Trim());
            string desc = System.Convert.ToString(((string)item["Description"]).Trim());
            this.DataList.Add(new ProductItem(id, productId, name, image, price, textPrice,formatedPrice, quantity, desc));
        }
        // Sorts by ascending Id, so the fallback entry DataList[0] is the item with the lowest Id.
        this.DataList.Sort((ProductItem item1, ProductItem item2) =>
        {
            return item1.Id.CompareTo(item2.Id);
        });

        // Always reports true; parse errors throw rather than reaching the callback.
        if (callback != null)
            callback(true);
    }

    public ProductItem Find(int id)
    {
        // When nothing matches, this logs an error and returns the first item. An empty list makes
        // DataList[0] throw ArgumentOutOfRangeException.
        ProductItem item = DataList.Find(x => x.Id == id);
        if (item == null)
        {
            Debug.LogError("Not Found Item With ID: " + id + " In MasterData");
            return DataList[0];
        }
        return item;
    }

    public ProductItem Find(string productId)
    {
        // Uses the same fallback as Find(int); a null productId argument never matches, because
        // Equals(null) returns false.
        ProductItem item = DataList.Find(x => x.ProductId.Equals(productId));
        if (item == null)
        {
            Debug.LogError("Not Found Item With ProductId: " + productId + " In MasterData");
            return DataList[0];
        }
        return item;
    }
}
