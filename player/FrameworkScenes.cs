// The scene table's framework part: the developer tools that a development build's scenes hold,
// named by the setting GAME_DEV_TOOLS (comma-separated): ByteStreamTester and the OnGUI panels in
// the Launch scene, RollbackTester in the fight's scene.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class SceneTable
{
	// The tools the setting names, as read at launch.
	static string _devTools;

	static bool DevTool(string name)
	{
		return _devTools.Contains("," + name + ",");
	}

	static void LaunchFrameworkParts()
	{
		_devTools = "," + (Environment.GetEnvironmentVariable("GAME_DEV_TOOLS") ?? "").Replace(" ", "") + ",";
		if(DevTool("ByteStreamTester")) Add<ByteStreamTester>("ByteStreamTester");
		if(DevTool("BaseHUD")) Add<BaseHUD>("BaseHUD");
		if(DevTool("SoundHUD")) Add<SoundHUD>("SoundHUD");
		if(DevTool("PurchaseHUD")) Add<PurchaseHUD>("PurchaseHUD").purchase = Object.FindObjectOfType<PurchaseManager>();
		if(DevTool("AnimatedNumberHUD"))
		{
			var number = Add<NumberImage>("AnimatedNumberHUD");
			number.numberSpritePrefab = Add<UISprite>(number.transform, "NumberSprite").gameObject;
			number.gameObject.AddComponent<AnimatedNumber>().AnimateTime = 1f;
			number.gameObject.AddComponent<AnimatedNumberHUD>();
		}
	}
}
