// The scene table's framework part: the developer tools that a development build's scenes hold,
// named by the setting GAME_DEV_TOOLS (comma-separated): ByteStreamTester and the OnGUI panels in
// the Launch scene, RollbackTester in the fight's scene.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class SceneTable
{
	static void LaunchFrameworkParts()
	{
		string tools = "," + (Environment.GetEnvironmentVariable("GAME_DEV_TOOLS") ?? "").Replace(" ", "") + ",";
		if(tools.Contains(",ByteStreamTester,")) Add<ByteStreamTester>("ByteStreamTester");
		if(tools.Contains(",BaseHUD,")) Add<BaseHUD>("BaseHUD");
		if(tools.Contains(",SoundHUD,")) Add<SoundHUD>("SoundHUD");
		if(tools.Contains(",PurchaseHUD,")) Add<PurchaseHUD>("PurchaseHUD").purchase = Object.FindObjectOfType<PurchaseManager>();
		if(tools.Contains(",AnimatedNumberHUD,"))
		{
			var number = Add<NumberImage>("AnimatedNumberHUD");
			number.numberSpritePrefab = Add<UISprite>(number.transform, "NumberSprite").gameObject;
			number.gameObject.AddComponent<AnimatedNumber>().AnimateTime = 1f;
			number.gameObject.AddComponent<AnimatedNumberHUD>();
		}
		Action fight;
		if(tools.Contains(",RollbackTester,") && Engine.Scenes.TryGetValue("GameScene", out fight))
			Engine.Scenes["GameScene"] = () =>
			{
				fight();
				var scenes = Resources.FindObjectsOfTypeAll(typeof(GameScene));
				Add<RollbackTester>(((GameScene)scenes[scenes.Length - 1]).transform, "RollbackTester");
			};
	}
}
