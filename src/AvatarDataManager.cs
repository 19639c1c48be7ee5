using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads every texture under the Avatars resources folder once, on the first access to Instance,
/// and hands them out by character id.
/// </summary>
public class AvatarDataManager
{
	private const string resourcePath = "Avatars";
	private static AvatarDataManager _instance;

	public List<AvatarData> Avatars = new List<AvatarData>();

	private AvatarDataManager()
	{
		foreach (Texture t in Resources.LoadAll(resourcePath, typeof(Texture)))
		{
			Avatars.Add(new AvatarData(t));
		}
	}

	public static AvatarDataManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AvatarDataManager();
			}
			return _instance;
		}
	}

	public AvatarData Load(int id)
	{
		var d = Avatars.Find(x => x.Id == id);

		if (d == null)
		{
			Debug.LogError("[AvatarDataManager] Not Found Texture ID: " + id);
		}
		return d;
	}
}
