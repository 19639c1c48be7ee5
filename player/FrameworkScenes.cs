// The scene table's framework part: the support window's mail format and the developer tools.
using UnityEngine;

public static partial class SceneTable
{
	static void RegisterFramework()
	{
		Engine.Scenes["SupportPoupWindow"] = SupportWindow;
	}

	// The support window: the mail text is the format file with the log's summary in it.
	static void SupportWindow()
	{
		var root = new GameObject("SupportPoupWindow");
		root.SetActive(false);
		root.AddComponent<SupportPoupWindow>().TextFormat = Text("Datas/SupportMailFormat");
	}
}
