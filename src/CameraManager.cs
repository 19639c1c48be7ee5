/*
 * Holds five camera objects as a singleton. The static helpers switch all of them off or all of
 * them on through Instance. Every field must be assigned before either helper is called.
 */
using UnityEngine;
using Beltelio;

public class CameraManager : Singleton<CameraManager>
{
	public	GameObject	WindowCamera;
	public	GameObject	UI2DCameraBack;
	public	GameObject	UI2DCamera;
	public	GameObject	UI3DCamera;
	public	GameObject	EffectCamera;
	
	// 全カメラを無効化する
	public static void DisableUICamera()
	{
		Instance.WindowCamera.SetActive(false);
		Instance.UI2DCameraBack.SetActive(false);
		Instance.UI2DCamera.SetActive(false);
		Instance.UI3DCamera.SetActive(false);
		Instance.EffectCamera.SetActive(false);
	}

	public static void EnableUICamera()
	{
		Instance.WindowCamera.SetActive(true);
		Instance.UI2DCameraBack.SetActive(true);
		Instance.UI2DCamera.SetActive(true);
		Instance.UI3DCamera.SetActive(true);
		Instance.EffectCamera.SetActive(true);
	}
}
