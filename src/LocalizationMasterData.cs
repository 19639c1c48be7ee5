/*
 * Converts the JSON localization master in MasterDataText into a quoted CSV with a KEY, English,
 * Japanese header. It writes the CSV in UTF-8 to the Path file and then reports true to the
 * callback.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;
using LitJson;

public class LocalizationMasterData : Beltelio.Singleton<LocalizationMasterData>
{
    const string Path = "Assets/Resources/Localization.txt";
    const string Format = "\"{0}\",\"{1}\",\"{2}\"\n";

    public TextAsset MasterDataText;

    public void Load(Action<bool> callback = null)
    {
        JsonData json = JsonMapper.ToObject(MasterDataText.text);
        StringBuilder sb = new StringBuilder();
        sb.Append(string.Format(Format, "KEY", "English", "Japanese"));

        for (int i = 0; i < json.Count; i++)
        {
            JsonData data = json[i];
            // Embedded quotes are doubled, the CSV escape inside quoted fields.
            string key = ((string)data["Key"]).Trim().Replace("\"", "\"\"");
            string jp = ((string)data["Japanese"]).Trim().Replace("\"", "\"\"");
            string en = ((string)data["English"]).Trim().Replace("\"", "\"\"");

            sb.Append(string.Format(Format, key, en, jp));
        }

        File.WriteAllText(Path, sb.ToString(), Encoding.UTF8);

        if (callback != null)
        {
            callback(true);
        }
    }
}
