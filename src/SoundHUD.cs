/*
 * Debug on-screen panel whose two buttons start background music "1" and stop it through Sound.
 */
using UnityEngine;

public class SoundHUD : MonoBehaviour
{
	void OnGUI()
	{
		GUILayout.BeginArea(new Rect(80, 200, 300, 400));
		if (GUILayout.Button("BGM"))
		{
			Sound.BGM("1");
		}
		if (GUILayout.Button("SBGM"))
		{
			Sound.BGMStop();
		}
		GUILayout.EndArea();	
	}
}
