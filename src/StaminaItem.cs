/*
 * Binds one product entry to a shop tile: SetInfo fills price, quantity and icon from a
 * ProductItem and stores a press callback, which OnItemClick invokes with that same item.
 */
using UnityEngine;

public class StaminaItem : MonoBehaviour
{
	public NumberImage Price;
	public NumberImage Quantity;
	public UISprite Picture;

	public delegate void OnPressFunc(ProductItem item);
	private OnPressFunc _pressFunc;

	private ProductItem _itemData;

	public ProductItem ProductItem {
		get { return _itemData; }
	}

	public void SetInfo(ProductItem data, OnPressFunc func)
	{
		gameObject.name = string.Format("item_{0}", data.Id);
		_itemData = data;
		// The "h" and "c" prefixes go into the NumberImage format string ahead of the digits.
		Quantity.SetNumberFormat(string.Format("h{0}",data.Quantity.ToString()));
		Price.SetNumberFormat(string.Format("c{0}",data.Price.ToString()));
		Picture.spriteName = string.Format("icon_exchange_heart_{0}", data.Id);
		Picture.MakePixelPerfect();

		_pressFunc = func;
	}

	public void OnItemClick()
	{
		if(_pressFunc != null) {
			_pressFunc(_itemData);
		}
	}
}
