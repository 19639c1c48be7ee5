/*
 * Lazily loads every texture under the LobiBack resources folder into BackgroundData entries,
 * keyed by the number after the last underscore in each file name, and hands them out by id with a
 * random fallback. Loading happens once, on the first access to Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundData
{
    public int Id;

    public Texture Texture;
    public BackgroundData(Texture texture)
    {
        string n = texture.name;
        // Example: "bg_12" gives "12" and Id 12. A name without an underscore is parsed whole,
        // since LastIndexOf returns -1 and Substring(0) keeps everything. If parsing fails, Id
        // stays 0.
        int i = n.LastIndexOf("_");
        string id = n.Substring(i + 1);

        if (int.TryParse(id, out Id) == false)
        {
            Debug.LogError("[BackgroundData] Fail for parse file name: " + n);
        }

        Texture = texture;
    }
}

public class BackgroundDataManager
{
    private const string resourcePath = "LobiBack";
    private static BackgroundDataManager _instance;

    public List<BackgroundData> Backgrounds = new List<BackgroundData>();
    private BackgroundDataManager()
    {
        Load(resourcePath);
    }

    public static BackgroundDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BackgroundDataManager();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Appends to Backgrounds, so calling Load again adds duplicates, and Find then returns the
    /// first match.
    /// </summary>
    public void Load(string path)
    {
        var resources = Resources.LoadAll(path, typeof(Texture));
        foreach (Texture t in resources)
        {
            Backgrounds.Add(new BackgroundData(t));
        }
    }

    public BackgroundData Find(int id)
    {
        var d = Backgrounds.Find(x => x.Id == id);

        if (d == null)
        {
            Debug.LogError("[BackgroundDataManager] Not Found Texture ID: " + id + " In MasterData");
            return NewBackground;
        }
        return d;
    }

    public BackgroundData NewBackground
    {
        get
        {
            // Random.Range with ints excludes the upper bound, so the index runs from 0 to
            // Count-1. At least one texture must be loaded.
            int randomIndex = Random.Range(0, Backgrounds.Count);

            return Backgrounds[randomIndex];
        }
    }
}
