/*
 * ShopItemData holds one shop entry. ShopItem binds an entry to a UI row: it shows the price,
 * renames the game object, and on click plays a sound and passes the entry to the stored buy
 * callback.
 */
using UnityEngine;

public class ShopItemData
{
    public int Id;
    public string Name;
    public string Image;
    public int Price;
    public string Desc;

    /// <summary>
    /// Sets only Id and Price; Name, Image and Desc stay null until assigned.
    /// </summary>
    public ShopItemData(int id, int price)
    {
        Id = id;
        Price = price;
    }
}

public class ShopItem : MonoBehaviour
{
    public NumberImage Price;

    private OnBuyFunc _pressFunc;
    private ShopItemData _itemInfo;

    public delegate void OnBuyFunc(ShopItemData item);

    public void SetInfo(ShopItemData info, UIAtlas atlas, OnBuyFunc func)
    {
        _itemInfo = info;
        _pressFunc = func;
        Price.SetNumber(info.Price);
        // For example, Id 3 and Name "Gem" give "[ShopItem]3_Gem"; a null Name gives
        // "[ShopItem]3_".
        gameObject.name = string.Format("[ShopItem]{0}_{1}", info.Id, info.Name);
    }

    public void SetInfo(ShopItemData info, OnBuyFunc func)
    {
        _itemInfo = info;
        _pressFunc = func;
        Price.SetNumber(info.Price);
        gameObject.name = string.Format("[ShopItem]{0}_{1}", info.Id, info.Name);
    }

    public void OnItemClick()
    {
        // Clicking before SetInfo, or with a null callback, does nothing and plays no sound.
        if (_pressFunc != null)
        {
            Sound.SE("6");
            _pressFunc(_itemInfo);
        }
    }
}
