/*
 * Lazily builds one list of tutorial entries from every texture under Resources/Tutorials. Each
 * entry's numeric id and localized title sprite name come from the texture's name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialData
{
	public int Id;
	public string TitleText;
	public Texture Texture;
	
	public TutorialData(Texture texture)
	{
		var name = texture.name;
		var idx = name.LastIndexOf("_");
		// Example: a texture named tut_3 gives "3" and Id 3. With no underscore, idx is -1 and the
		// whole name is parsed.
		var idText = name.Substring(idx+1);

		if(! int.TryParse(idText, out Id)) 
		{
			Debug.LogError("[TutorialData] Fail for parse file name: " + name);
		}

		// Any language other than Japanese uses en, so Id 3 in English gives
		// title_tutorial_en_3@sprite.
		var languageCode = Localization.language.Equals("Japanese") ? "jp" : "en";

		TitleText = string.Format("title_tutorial_{0}_{1}@sprite", languageCode, Id);
		Texture = texture;
	}
}

public class TutorialDataManager 
{
	private const string resourcePath = "Tutorials";
	
	private static TutorialDataManager _instance;
	
	public List<TutorialData> Tutorials = new List<TutorialData>();
	
	private TutorialDataManager() {
		Load(resourcePath);
	}
	
	public static TutorialDataManager Instance {
		get {
			if(_instance == null){
				_instance = new TutorialDataManager();
			}
			return _instance;
		}
	}
	
	public void Load(string path)
	{
		var objects = Resources.LoadAll(path, typeof(Texture));
		foreach(Texture item in objects)
		{
			Tutorials.Add(new TutorialData(item));
		}
	}

	public TutorialData NewTutorial 
	{ 
		get 
		{
			var randomIndex = UnityEngine.Random.Range(0, Tutorials.Count);
			return Tutorials[randomIndex];
		}
	}
	
	public TutorialData Tutorial0 { get { return Tutorials[0]; } }
}
