/*
 * Holds one character's master data: identity, type, background, and three variants of price and
 * stats. TexId picks the variant, and the Point, Attack, Speed, Defense and Price properties read
 * the matching numbered field, so changing TexId switches every stat shown at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CharaData
{
    public CharaData()
    {
    }

    /// <summary>
    /// Builds a copy whose TexIds is a new list, so changing it leaves the source untouched.
    /// data.TexIds must not be null, since the List constructor throws on null.
    /// </summary>
    public CharaData(CharaData data)
    {
        Id = data.Id;
        Index = data.Index;

        Price_1 = data.Price_1;
        Price_2 = data.Price_2;
        Price_3 = data.Price_3;

        Name = data.Name;
        CharaType = data.CharaType;
        AttackType = data.AttackType;
        UnlockType = data.UnlockType;

        BackGroundId = data.BackGroundId;

        Mode = data.Mode;

        TexName = data.TexName;

        TexId = data.TexId;
        
        TexIds = new List<int>(data.TexIds);

        for (int i = 0; i < data.TexIds.Count; i++)
        {
            TexIds[i] = data.TexIds[i];
        }

        Point_1 = data.Point_1;
        Point_2 = data.Point_2;
        Point_3 = data.Point_3;

        Attack_1 = data.Attack_1;
        Attack_2 = data.Attack_2;
        Attack_3 = data.Attack_3;

        Speed_1 = data.Speed_1;
        Speed_2 = data.Speed_2;
        Speed_3 = data.Speed_3;

        Defense_1 = data.Defense_1;
        Defense_2 = data.Defense_2;
        Defense_3 = data.Defense_3;
    }

	public float Point
    {
       // Example: TexId 0 reads Point_1, TexId 1 reads Point_2, and any other value, such as 2 or
       // -1, reads Point_3. The other stat and price properties follow the same rule.
       get { return TexId == 0 ? Point_1 : TexId == 1 ? Point_2 : Point_3; }
    }

    public float Attack
    {
        get { return TexId == 0 ? Attack_1 : TexId == 1 ? Attack_2 : Attack_3; }
    }

    public float Speed
    {
        get { return TexId == 0 ? Speed_1 : TexId == 1 ? Speed_2 : Speed_3; }
    }

    public float Defense
    {
        get { return TexId == 0 ? Defense_1 : TexId == 1 ? Defense_2 : Defense_3; }
    }

    public int Price
    {
        get { return TexId == 0 ? Price_1 : TexId == 1 ? Price_2 : Price_3; }
    }

    public int BackGroundId;

    public string Mode;

    public int Id;

    public int Index;

    public string Name;

    public CharaType CharaType;

    public AttackType AttackType;

    public UnlockType UnlockType;

    public string TexName;

    /// <summary>
    /// Selects the variant used by the stat and price properties.
    /// </summary>
    public int TexId;
    public List<int> TexIds;

	public float Point_1;
    public float Point_2;
    public float Point_3;

	public float Attack_1;
    public float Attack_2;
    public float Attack_3;
	
	public float Speed_1;
    public float Speed_2;
    public float Speed_3;

	public float Defense_1;
    public float Defense_2;
    public float Defense_3;

    public int Price_1;
    public int Price_2;
    public int Price_3;

    /// <summary>
    /// Formats only the id, name, CharaType and AttackType, not stats or prices.
    /// </summary>
    public override string ToString()
    {
        return string.Format("Id: {0} _ Name: {1} _ CharaType: {2} _ AttackType: {3}",
            Id,
            Name,
            CharaType,
            AttackType);
    }
}
