/*
 * Parses the StaminaText JSON array into ProductItem entries sorted by Id, and looks entries up by
 * numeric id or by store product id.
 */
using System;
using System.Collections.Generic;
using Beltelio;
using LitJson;
using UnityEngine;

public class StaminaMasterData : Singleton<StaminaMasterData>
{
	public TextAsset StaminaText;
	[HideInInspector]
	[SerializeField]
	public List<ProductItem> DataList;

	public void Load(Action<bool> callback = null)
	{
		JsonData jsonData = JsonMapper.ToObject(StaminaText.text);
		DataList = new List<ProductItem>();

		for(int i = 0; i < jsonData.Count; ++i) {
			JsonData entry = jsonData[i];

			// Every field is read as a string, trimmed and converted; a numeric field holding
			// non-numeric text makes the Convert call throw before the callback runs.
			int ID = Convert.ToInt32(((string)entry["ID"]).Trim());
			string name = Convert.ToString(((string)entry["Name"]).Trim());
			string productId = Convert.ToString(((string)entry["ProductId"]).Trim());
			string formatedPrice = Convert.ToString(((string)entry["FormatedPrice"]).Trim());
			string textPrice = Convert.ToString(((string)entry["TextPrice"]).Trim());
			float price = Convert.ToSingle(((string)entry["Price"]).Trim());
			int quantity = Convert.ToInt32(((string)entry["Quantity"]).Trim());
			string image = Convert.ToString(((string)entry["Image"]).Trim());
			string desc = Convert.ToString(((string)entry["Description"]).Trim());

			DataList.Add(new ProductItem(ID, productId, name, image, price, textPrice, formatedPrice, quantity, desc));
		}

		DataList.Sort((ProductItem item1, ProductItem item2) => { return item1.Id.CompareTo(item2.Id); });

		if(callback != null) {
			callback(true);
		}
	}

	/// <summary>
	/// An unknown id logs an error and falls back to DataList[0], the lowest Id after sorting, so a
	/// non-empty list always yields an item.
	/// </summary>
	public ProductItem Find(int id)
	{
		ProductItem item = DataList.Find((ProductItem x) => { return x.Id == id; });
		if(item == null) {
			Debug.LogError("Not Found Item With ID: " + id + " In MasterData");
			return DataList[0];
		}
		return item;
	}

	public ProductItem Find(string productId)
	{
		ProductItem item = DataList.Find((ProductItem x) => { return x.ProductId.Equals(productId); });
		if(item == null) {
			Debug.LogError("Not Found Item With ProductId: " + productId + " In MasterData");
			return DataList[0];
		}
		return item;
	}
}
