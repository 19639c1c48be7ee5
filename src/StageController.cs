using UnityEngine;

/// <summary>
/// The fight's backdrop: the background (master data "Background ID") of the character whose
/// stage is fought on.
/// </summary>
public class StageController : MonoBehaviour
{
	private static StageController _instance;

	public UITexture Background;

	void Awake()
	{
		_instance = this;
	}

	public static void LoadStageByChara(string mode)
	{
		CharaData data = Beltelio.Singleton<CharaMasterData>.Instance.DataList.Find(x => x.Mode == mode);
		_instance.Background.mainTexture = BackgroundDataManager.Instance.Find(data.BackGroundId).Texture;
	}
}
