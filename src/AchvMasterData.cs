/*
 * Builds the list of unlock achievements from a JSON text asset and looks entries up by their
 * numeric ID. Load must run before Find or AchvIdForUnlockCharaId, and it rebuilds the list from
 * scratch, so repeated calls do not duplicate entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchvMasterData : Beltelio.Singleton<AchvMasterData>
{
    public TextAsset UnlockDataText;

    [SerializeField, HideInInspector]
    public List<UnlockAchvData> UnlockDataList;

    public void Load(Action<bool> callback = null)
    {
        // The asset must be a JSON array whose rows hold ID, AchvId and Description as strings. A
        // non-numeric ID makes Convert.ToInt32 throw, and the callback is then never called.
        var unlockAchv = LitJson.JsonMapper.ToObject(UnlockDataText.text);

        UnlockDataList = new List<UnlockAchvData>();

        for (int row = 0; row < unlockAchv.Count; row++)
        {
            var item = unlockAchv[row];

            UnlockAchvData data = new UnlockAchvData();

            data.Id = Convert.ToInt32(((string)item["ID"]).Trim());
            data.AchvId = Convert.ToString(((string)item["AchvId"]).Trim());
            data.Description = Convert.ToString(((string)item["Description"]).Trim());

            // Rows with an empty AchvId are dropped.
            if (!string.IsNullOrEmpty(data.AchvId))
            {
                UnlockDataList.Add(data);
            }
        }

        if (callback != null)
        {
            callback(true);
        }
    }

    public UnlockAchvData Find(int id)
    {
        var d = UnlockDataList.Find(x => x.Id == id);

        // Never returns null: an unknown id yields a fresh, empty UnlockAchvData.
        return d != null ? d : new UnlockAchvData();
    }

    public string AchvIdForUnlockCharaId(int id)
    {
        var d = UnlockDataList.Find(x => x.Id == id);

        return d != null ? d.AchvId : string.Empty;
    }
}
