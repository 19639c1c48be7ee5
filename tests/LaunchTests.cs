/*
 * Boots the game and, after half a second, checks that the LaunchScene is initialized and TopScene
 * is the main scene.
 */
using Beltelio;
using Xunit;

public class LaunchTests
{
	[Fact]
	public void SceneManagerStartsTheLaunchScenes()
	{
		Play.Fresh(_ =>
		{
			Play.Boot();
			Play.Wait(0.5f);
			var scenes = Singleton<SceneManager>.Instance;
			Assert.True(scenes.GetScene<LaunchScene>().isInitialized);
			Assert.Equal(typeof(TopScene), scenes.currentMainScene);
		});
	}
}
