/*
 * Builds the character master list from two JSON text assets and answers lookups over it. Load
 * walks the character sheet and the cost sheet in parallel by row index. It keeps only rows that
 * pass the phase, ID and model filters, turns each into a CharaData and sorts the result. Init,
 * FreeList and Find all call Load lazily whenever DataList is null or empty, so callers can use
 * them without an explicit load. The three TextTo helpers map sheet words to enum values and fall
 * back to a default for unknown text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Beltelio;


public class CharaMasterData : Singleton<CharaMasterData>
{
    [SerializeField]
    public string NameList = "Vampire,Warrior,SamuraiGirl,Succubus,Ninja,Wolfman,ArmoredWarrior,Frankenstein,Viking,Thief,Elf,Samurai";

    public TextAsset MasterDataText;
    public TextAsset ModeCost;

    /// <summary>
    /// Serialized so a parsed list can be stored with the object; Init only reparses when it
    /// arrives null or empty.
    /// </summary>
    [SerializeField, HideInInspector]
    public List<CharaData> DataList;

    public override void Init()
    {
        base.Init();
        if (DataList == null || DataList.Count == 0)
        {
            Load();
        }
    }

    public void Load(Action<bool> callback = null)
    {
        // Both assets must hold JSON arrays of row objects, and the fields read below must be JSON
        // strings, since every value goes through a string cast.
        JsonData modeCostData = JsonMapper.ToObject(ModeCost.text);
        JsonData charaConfigData = JsonMapper.ToObject(MasterDataText.text);
        List<string> nameList = new List<string>(NameList.Split(','));

        // The list is replaced before validation, so a failed load leaves it empty and the next
        // lazy call parses again.
        DataList = new List<CharaData>();

        // Cost rows are matched to character rows by position, so the cost sheet needs at least as
        // many rows. For example, 12 character rows with 11 cost rows fails the whole load and
        // reports false.
        if (modeCostData.Count < charaConfigData.Count) {
        
            Debug.LogError("Invalid ModeCost Data Or CharaData Json");
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        for (int i = 0; i < charaConfigData.Count; ++i)
        {
            JsonData modelCostItemData = modeCostData[i];
            JsonData charaItemData = charaConfigData[i];
            string phase = (string)charaItemData["Phase"];
          
            // Only rows whose Phase is exactly the string 1 are used; any other row is skipped
            // before its other fields are read.
            if (!phase.Equals("1"))
            {
                continue;
            }

            string id = ((string)charaItemData["ID"]).Trim();

            if (string.IsNullOrEmpty(id))
            {
                continue;
            }

            string index = ((string)charaItemData["Sort"]).Trim();
            string mode =  ((string)charaItemData["MODEL（en）"]).Trim();

            if (!nameList.Contains(mode)) {

                continue;
            }

            CharaData item = new CharaData();
            // Id, Index and BackGroundId go through Convert.ToInt32, so a non-numeric value in any
            // kept row throws, ending the load without calling the callback.
            item.Id = Convert.ToInt32(id);
            item.Index = Convert.ToInt32(index);
            item.Mode = mode;
            item.Name = ((string)charaItemData["Name"]).Trim();
            item.CharaType = TextToCharaType(((string)charaItemData["Born"]).Trim());
            item.AttackType = TextToAttackType(((string)charaItemData["Attack Type"]).Trim());
            item.UnlockType = TextToUnlockType(((string)charaItemData["UnlockType"]).Trim());
            item.BackGroundId = Convert.ToInt32(((string)charaItemData["Background ID"]).Trim());
            // The texture variant starts at 0, the texture name follows the model name, and
            // variants 0 to 2 are listed.
            item.TexId = 0;
            item.TexName = item.Mode;
            item.TexIds = new List<int> { 0, 1, 2 };

            item.Point_1  = Convert.ToSingle(((string)charaItemData["Point_1"]).Trim());
            item.Point_2  = Convert.ToSingle(((string)charaItemData["Point_2"]).Trim());
            item.Point_3  = Convert.ToSingle(((string)charaItemData["Point_3"]).Trim());
                                             
            item.Attack_1 = Convert.ToSingle(((string)charaItemData["Attack_1"]).Trim());
            item.Attack_2 = Convert.ToSingle(((string)charaItemData["Attack_2"]).Trim());
            item.Attack_3 = Convert.ToSingle(((string)charaItemData["Attack_3"]).Trim());
                                             
            item.Speed_1  = Convert.ToSingle(((string)charaItemData["Speed_1"]).Trim());   
            item.Speed_2  = Convert.ToSingle(((string)charaItemData["Speed_2"]).Trim());   
            item.Speed_3  = Convert.ToSingle(((string)charaItemData["Speed_3"]).Trim());   
                                             
            item.Defense_1= Convert.ToSingle(((string)charaItemData["Defense_1"]).Trim());
            item.Defense_2= Convert.ToSingle(((string)charaItemData["Defense_2"]).Trim());
            item.Defense_3= Convert.ToSingle(((string)charaItemData["Defense_3"]).Trim());

            // Prices come from the cost row with the same index i as the character row, not from
            // the entry's position in DataList.
            item.Price_1  = Convert.ToInt32(((string)modelCostItemData["Model_1"]).Trim());
            item.Price_2  = Convert.ToInt32(((string)modelCostItemData["Model_2"]).Trim());
            item.Price_3  = Convert.ToInt32(((string)modelCostItemData["Model_3"]).Trim());

            DataList.Add(item);
        }

        // sort by index desc
        DataList.Sort((CharaData item1, CharaData item2) => { 
            // Higher Sort values come first, so indexes 2, 7 and 4 end up in the order 7, 4, 2.
            return item2.Index.CompareTo(item1.Index);
        });
        
        if (callback != null)
        {
            callback(true);
        }
    }

    /// <summary>
    /// Exact, case-sensitive match on the trimmed Born column; any other text, including empty,
    /// yields Fighter.
    /// </summary>
    public static CharaType TextToCharaType(string text)
    {
        switch (text)
        {
            case "Girl":        return CharaType.Girl;
            case "Fighter":     return CharaType.Fighter;
            case "Tank":        return CharaType.Tank;
            case "Hunter":      return CharaType.Hunter;
            default:
                return CharaType.Fighter;
        }
    }

    /// <summary>
    /// Any Attack Type text other than the three listed, including empty, yields Sword.
    /// </summary>
    public static AttackType TextToAttackType(string text)
    {
        switch (text)
        {
            case "Sword":       return AttackType.Sword;
            case "Shot":        return AttackType.Shot;
            case "Knuckle":     return AttackType.Knuckle;
            default:
                return AttackType.Sword;
        }
    }

    /// <summary>
    /// Anything but exactly Free counts as Paid.
    /// </summary>
    public static UnlockType TextToUnlockType(string text)
    {
        switch (text)
        {
            case "Free":       return UnlockType.Free;
            case "Paid":       return UnlockType.Paid;
            default:
                return UnlockType.Paid;
        }
    }

    /// <summary>
    /// Returns a new list of the Free entries in DataList's descending Sort order; the CharaData
    /// objects in it are the entries held by DataList.
    /// </summary>
    public List<CharaData> FreeList()
    {
        if (DataList == null || DataList.Count == 0)
        {
            Load();
        }

        List<CharaData> freeList = new List<CharaData>();

        foreach (var data in DataList)
        {
            if (data.UnlockType == UnlockType.Free)
            {
                freeList.Add(data);
            }
        }

        return freeList;
    }

    /// <summary>
    /// Looks up by Id after a lazy load. A missing Id is logged and answered with the first entry,
    /// which is the one with the highest Sort value, rather than with null. With copy set, it
    /// returns new CharaData(item) instead of the list element.
    /// </summary>
    public CharaData Find(int id, bool copy = false)
    {
        if (DataList == null || DataList.Count == 0)
        {
            Load();
        }

        CharaData item = DataList.Find(x => x.Id == id);
        if (item == null)
        {
            Debug.LogError("Not Found Chara With ID: " + id + " In MasterData");
            item = DataList[0];
        }

        return copy ? new CharaData(item) : item;
    }

    // Simple Find Method
    public CharaData CharaById(int id)
    {
        // Same as Find with copy left false, so it returns the entry held in DataList.
        return Find(id);
    }
}
