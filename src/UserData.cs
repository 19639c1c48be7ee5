/*
 * Holds the player's wallet and owned characters. Coins and hearts are each split into free and
 * paid amounts; spending checks the combined total and takes from the free amount first.
 * Characters sit in a free list and a paid list keyed by Id, and CharaMasterData's free list seeds
 * defaults and fallbacks.
 */
using System;
using LitJson;
using System.Collections.Generic;
using At.Pkgs.Logging;

public class UserData {

	public string NickName;

	// money coin
	public int FreeCoins;
	public int PaidCoins;

	// heart of life
	public int FreeHearts;
	public int PaidHearts;

	// characters
	public List<CharaInfo> FreeCharaList;
	public List<CharaInfo> PaidCharaList;

	public UserData()
	{
		FreeCoins = 0;
		PaidCoins = 0;
		FreeHearts = 0;
		PaidHearts = 0;

		PaidCharaList = new List<CharaInfo>();
		FreeCharaList = new List<CharaInfo>();
	}

	/// <summary>
	/// UnityEngine.Random.Range with int arguments excludes the maximum, so the coin values fall
	/// between 200 and 499.
	/// </summary>
	public void RandomValue()
	{
		FreeCoins = UnityEngine.Random.Range(200, 500);
		PaidCoins = UnityEngine.Random.Range(200, 500);

		FreeHearts = UnityEngine.Random.Range(10, 5);
		PaidHearts = UnityEngine.Random.Range(1, 5);
	}

	/// <summary>
	/// Copies the four counters and replaces each list by reference, keeping the current list only
	/// when other's list is null; NickName is not merged.
	/// </summary>
	public void MergeWith(UserData other)
	{
		this.FreeCoins = other.FreeCoins;
		this.PaidCoins = other.PaidCoins;

		this.FreeHearts = other.FreeHearts;
		this.PaidHearts = other.PaidHearts;

		this.FreeCharaList = other.FreeCharaList != null ? other.FreeCharaList : this.FreeCharaList;
		this.PaidCharaList = other.PaidCharaList != null ? other.PaidCharaList : this.PaidCharaList;
	}

	/// <summary>
	/// Gives 5 free hearts, no coins, and one free character for each master free entry, each with
	/// texture 0 owned and selected.
	/// </summary>
	public static UserData CreateDefault()
	{
		var userData = new UserData();

		userData.NickName = string.Empty;
		userData.FreeHearts = 5;
		var masterData = CharaMasterData.Instance;
		var charaList = masterData.FreeList();
		foreach (var chara in charaList)
		{
			var charaInfo = new CharaInfo(chara);
            charaInfo.AddTex(0);
            
			userData.AddFreeChara(charaInfo);
		}
		return userData;
	}

	public void SetNickName(string nickName)
	{
		this.NickName = nickName;
	}

	/// <summary>
	/// True for a null or empty NickName, which is what CreateDefault produces.
	/// </summary>
	public bool ShouldSettingNickName() 
	{
		return string.IsNullOrEmpty (this.NickName);
	}

	public int TotalCoins()
	{
		return FreeCoins + PaidCoins;
	}

	public int TotalHearts()
	{
		return FreeHearts + PaidHearts;
	}

	public int FreeCharas()
	{
		return FreeCharaList.Count;
	}

	public int PaidCharas()
	{
		return PaidCharaList.Count;
	}

	public int TotalCharas()
	{
		return FreeCharaList.Count + PaidCharaList.Count;
	}

	public int UnlockCharas()
	{
		return FreeCharaList.Count + PaidCharaList.Count;
	}

	public List<CharaInfo> UsableCharaList()
	{
		var charaList = new List<CharaInfo>();
		foreach (var chara in FreeCharaList)
		{
			charaList.Add(chara);
		}
		foreach (var chara in PaidCharaList)
		{
			charaList.Add(chara);
		}
		return charaList;
	}

	public bool EnoughCoin(int coins)
	{
		return TotalCoins() >= coins;
	}

	public bool EnoughHeart(int heart)
	{
		return TotalHearts() >= heart;
	}

	/// <summary>
	/// Spends free coins first and takes any shortfall from paid coins. With Free 30 and Paid 50,
	/// SpendCoin(50) leaves Free -20, then Paid 30 and Free 0.
	/// </summary>
	public bool SpendCoin(int coins)
	{
		if (!EnoughCoin(coins)) {
			return false;
		}
		FreeCoins -= coins;
		if (FreeCoins <= 0) {
			PaidCoins += FreeCoins;
			FreeCoins = 0;
		}
		return true;
	}

	public bool AddPaidCoins(int coins)
	{
		this.PaidCoins += coins;
		return true;
	}

	public bool AddFreeCoins(int coins)
	{
		this.FreeCoins += coins;
		return true;
	}

	/// <summary>
	/// Uses the same free-first rule as SpendCoin: Free 2 and Paid 3, spending 4, gives Free 0 and
	/// Paid 1.
	/// </summary>
	public bool SpendHeart(int hearts)
	{
		if (!EnoughHeart(hearts)) {
			return false;
		}
		FreeHearts -= hearts;
		if (FreeHearts <= 0) {
			PaidHearts += FreeHearts;
			FreeHearts = 0;
		}
		return true;
	}

	public bool AddPaidHears(int hearts)
	{
		this.PaidHearts += hearts;
		return true;
	}

	public bool AddFreeHears(int hearts)
	{
		this.FreeHearts += hearts;
		return true;
	}

	public CharaInfo FreeCharaById(int id)
	{
		return FreeCharaList.Find(chara => chara.Id == id);
	}

	/// <summary>
	/// Never returns without a character. An empty free list gets the master's first free character
	/// added, with texture 0, which needs the master list to have at least one entry.
	/// </summary>
	public int DefaultFreeCharaId()
	{
		if (FreeCharaList.Count != 0) {
			return FreeCharaList[0].Id;
		} else {
			var masterData = CharaMasterData.Instance;
			var charaList = masterData.FreeList();
			
			var chara = new CharaInfo(charaList[0]);			
            chara.AddTex(0);

			AddFreeChara(chara);
			
			return FreeCharaList[0].Id;
		}
	}

	/// <summary>
	/// May add a character to the free list, through DefaultFreeCharaId.
	/// </summary>
	public CharaInfo DefaultFreeChara()
	{
		return FreeCharaById(DefaultFreeCharaId());
	}


	public CharaInfo PaidCharaById(int id)
	{
		return PaidCharaList.Find(chara => chara.Id == id);
	}

	public bool IsHaveFreeChara(int id)
	{
		int idx = FreeCharaList.FindIndex(chara => chara.Id == id);
		return idx != -1;
	}

	public bool IsHavePaidChara(int id)
	{
		int idx = PaidCharaList.FindIndex(chara => chara.Id == id);
		return idx != -1;
	}

	public bool IsHaveChara(int id)
	{
		int freeIndex = FreeCharaList.FindIndex(chara => chara.Id == id);
		int paidIndex = PaidCharaList.FindIndex(chara => chara.Id == id);

		return freeIndex != -1 || paidIndex != -1;
	}

    /// <summary>
    /// Searches the free list before the paid list, so if an Id is in both lists, the free entry is
    /// returned.
    /// </summary>
    public CharaInfo FindCharaById(int id)
    {
        int freeIndex = FreeCharaList.FindIndex(chara => chara.Id == id);
        if ( freeIndex != -1 ) 
        {
            return FreeCharaList[freeIndex];
        }

        int paidIndex = PaidCharaList.FindIndex(chara => chara.Id == id);
        if ( paidIndex != -1 )
        {
            return PaidCharaList[paidIndex];
        }

        return null;
    }

	/// <summary>
	/// Falls back to the default free character instead of returning null, so an unknown Id can
	/// grow the free list.
	/// </summary>
	public CharaInfo CharaById(int id)
	{
        CharaInfo info = FindCharaById(id);
        if (info != null) return info;

		return DefaultFreeChara();
	}

	/// <summary>
	/// Rejects a duplicate Id only within the free list; a character that is also in the paid list
	/// is still added.
	/// </summary>
	public bool AddFreeChara(CharaInfo charaInfo)
	{
		int idx = FreeCharaList.FindIndex(chara => chara.Id == charaInfo.Id);
		if (idx != -1) {
			return false;
		}
		FreeCharaList.Add(charaInfo);
		return true;
	}

	public bool AddPaidChara(CharaInfo charaInfo)
	{
		int idx = PaidCharaList.FindIndex(chara => chara.Id == charaInfo.Id);
		if (idx != -1) {
			return false;
		}
		PaidCharaList.Add(charaInfo);
		return true;
	}

	public bool IsHaveTex(int charaId, int texId)
	{
		var charaInfo = FindCharaById (charaId);
		if (charaInfo == null) {
			return false;
		}
		if (!charaInfo.TexIds.Contains (texId)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns false for an unknown character or an already owned texture; on success
	/// CharaInfo.AddTex also makes the new texture the selected one.
	/// </summary>
	public bool AddTex(int charaId, int texId)
	{
		var info = FindCharaById (charaId);
		if (info == null) {
			return false;
		}
		return info.AddTex (texId);
	}
}
