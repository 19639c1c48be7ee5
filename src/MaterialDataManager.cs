/*
 * Indexes character materials by character name and texture id. MaterialDataManager fills
 * Materials from the character master data, Load groups them into MatDict, and Find looks one up,
 * falling back to a green default material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaterialData
{
    public string CharaName;
    public int TexId;
    public Material Material;
    public float NormalColorFactor;
    public float LockColorFactor;
    
    /// <summary>
    /// Only the first two underscore-separated parts count: "Abc_3_x" gives CharaName "Abc" and
    /// TexId 3. A name with no underscore keeps the whole name and TexId 0, and a non-numeric
    /// second part makes int.Parse throw.
    /// </summary>
    public MaterialData(Material material)
    {
        string n = material.name;
        string[] ns = n.Split('_');
        CharaName = n;
        if (ns != null && ns.Length >= 2)
        {
            CharaName = ns[0];
            TexId = int.Parse(ns[1]);
        }
        Material = material;

        NormalColorFactor = Material.GetFloat("_TexColorFactor");
        LockColorFactor = 0.14f;
    }

    /// <summary>
    /// Copies the fields, but Material still refers to the same Material object.
    /// </summary>
    public MaterialData(MaterialData data)
    {
        TexId = data.TexId;
        CharaName = data.CharaName;
        Material = data.Material;
        NormalColorFactor = data.NormalColorFactor;
        LockColorFactor = data.LockColorFactor;
    }
}

public class MaterialDataManager : Beltelio.Singleton<MaterialDataManager>
{
    //仙石書法エディット時にビルドに含めようとすと参照切れしたので、しかたなく文字列にしている
    const string assetPath = "Assets/Bashland/3D/Model/Unit/{0}/{1}/Materials/{1}_{3}.mat";

    public CharaMasterData master;

    [SerializeField]
    public List<Material> Materials;
    
    public Dictionary<string, List<MaterialData>> MatDict = new Dictionary<string, List<MaterialData>>();

    /// <summary>
    /// Rebuilds Materials with one entry per texture id of every master character. A null load
    /// result is kept, and Load swaps in the default material for it.
    /// </summary>
    public void LoadAssets()
    {
        Materials.Clear();
        foreach (CharaData chara in master.DataList)
        {
            string name = chara.CharaType.ToString();
            string mode = chara.Mode;
            List<int> ids = chara.TexIds;

            for (int i = 0; i < ids.Count; i++)
            {
                // The fourth argument fills {3}, so mode "M" with id 2 ends in Materials/M_2.mat.
                string path = string.Format(assetPath, name, mode, mode, ids[i]);
                Material mat = Resources.LoadAssetAtPath(path, typeof(Material)) as Material;
                Materials.Add(mat);
            }
        }
    }

    /// <summary>
    /// MatDict is not cleared, so a second call appends every material again, and Find then returns
    /// the first match.
    /// </summary>
    public void Load(Action<bool> callback = null)
    {
        if (Materials == null)
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        foreach (Material material in Materials)
        {
            MaterialData data = new MaterialData(material != null ? material : DefautlMaterial);
            if (!MatDict.ContainsKey(data.CharaName))
            {
                MatDict.Add(data.CharaName, new List<MaterialData>());
            }
            MatDict[data.CharaName].Add(data);
        }

        if (callback != null)
        {
            callback(true);
        }
    }

    /// <summary>
    /// An unknown name or id logs an error and returns a new default MaterialData rather than null.
    /// With copy set, changing the result's fields leaves the stored entry untouched.
    /// </summary>
    public MaterialData Find(string mat, int id, bool copy = false)
    {
        if (!MatDict.ContainsKey(mat))
        {
            Debug.LogError("[MaterialDataManager] Not Found Material For Name: " + mat + " In MasterData");
            return new MaterialData(DefautlMaterial);
        }

        MaterialData data = MatDict[mat].Find(x => x.TexId == id);
        if (data == null)
        {
            Debug.LogError("[MaterialDataManager] Not Found Material For Name: " + mat + "With ID: " + id + " In MasterData");
            return new MaterialData(DefautlMaterial);
        }

        return copy ? new MaterialData(data) : data;
    }

    /// <summary>
    /// Each read builds a new green Transparent/Diffuse material and also assigns it to this
    /// object's renderer.
    /// </summary>
    Material DefautlMaterial
    {
        get 
        {
            Material mat = new Material(Shader.Find("Transparent/Diffuse"));
            mat.color = Color.green;
            renderer.material = mat;

            return mat;
        }
    }
}
