using UnityEngine;

/// <summary>
/// One character avatar texture for the VS screen; Id is the number after the last underscore of
/// the texture's name (e.g. "avatar_3" is character Id 3).
/// </summary>
public class AvatarData
{
	public int Id;

	public Texture Texture;

	public AvatarData(Texture texture)
	{
		string n = texture.name;
		string id = n.Substring(n.LastIndexOf("_") + 1);

		if (int.TryParse(id, out Id) == false)
		{
			Debug.LogError("[AvatarData] Fail for parse file name: " + n);
		}

		Texture = texture;
	}
}
