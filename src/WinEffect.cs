/*
 * Hides the overlay object in Awake and stores the static instance there, so Show and Hide work
 * only after Awake.
 */
using UnityEngine;

public class WinEffect : MonoBehaviour
{
	public static WinEffect instance;
	public GameObject EffectObject;
	public float EffectDelayTime;
	
	void Awake()
	{
		instance = this;
		if (EffectObject.activeSelf) {
			EffectObject.SetActive(false);
		}
	}

	public static void Show()
	{
		instance.EffectObject.SetActive(true);
	}

	public static void Hide()
	{
		instance.EffectObject.SetActive(false);
	}
}
