/*
 * Plain serializable record describing one store product, filled through one of three constructors
 * that set progressively more fields.
 */
using System;

[Serializable]
public class ProductItem
{
    /// <summary>
    /// Fields not passed stay at their defaults: null strings and zero Price and Quantity.
    /// </summary>
    public ProductItem(int id, string pId)
    {
        Id = id;
        ProductId = pId;
    }

    /// <summary>
    /// Takes the price only as text, so Price and Quantity remain 0 and FormatedPrice stays null.
    /// </summary>
    public ProductItem(int id, string pId, string name, string img, string price, string desc)
    {
        Id = id;
        ProductId = pId;
        Name = name;
        Image = img;
        TextPrice = price;
        Description = desc;
    }


    public ProductItem(int id, string pId, string name, string img, float price, string textPrice, string formatedPrice, int quantity, string desc)
    {
        Id = id;
        ProductId = pId;
        Name = name;
        Image = img;
        Price = price;
        TextPrice = textPrice;
        FormatedPrice = formatedPrice;
        Quantity = quantity;
        Description = desc;
    }

    public int Id;
    public string ProductId;
    public string FormatedPrice;
    public string TextPrice;
    public float Price;
    public int Quantity;
    public string Name;
    public string Image;
    public string Description;

    /// <summary>
    /// Prints every field on one line for logging, including those still null or zero.
    /// </summary>
    public override string ToString()
    {
        return string.Format("Id={0}, Name={1}, ProductId={2}, Price={3}, TextPrice={4}, FormatedPrice={5}, Quantity={6}, Image={7}, Description={8}", Id, Name, ProductId, Price, TextPrice, FormatedPrice, Quantity, Image, Description);
    }
}
