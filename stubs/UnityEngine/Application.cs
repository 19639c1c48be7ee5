// Stand-in for Unity's Application (headless): an Android player; levels come from the host's scene
// builders (Engine.Scenes); Quit is recorded for the host (Engine.QuitRequested).
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public sealed class Application
	{
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string loadedLevelName { get { return Engine._loadedLevel; } }

		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(Engine.DataDir); return Engine.DataDir; }
		}

		public static void Quit()
		{
			if (Engine.QuitRequested) return;
			Engine.QuitRequested = true;
			Engine.SendQuit();
		}

		public static void OpenURL(string url) { System.Console.WriteLine("OpenURL: " + url); }

		public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.QueueLoad(levelName, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Engine.QueueLoad(levelName, true); }
	}
}
